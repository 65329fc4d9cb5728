/*
 * Holds at most one blurt in a goal box and passes on the view's bounds, transform, root position
 * and snap pose so callers can place a blurt there. Placing, removing and checking all read or
 * write the single _containedBlurt field, which starts null.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes
{
    internal class GoalBoxController : Controller<IGoalBoxModel, IGoalBoxView>, IGoalBoxController
    {
        public Bounds Bounds => View.Bounds;
        public Transform Transform => View.Transform;
        public Vector3 RootPosition => View.RootPosition;
        public Vector3 SnapPosition => View.SnapPosition;
        public Quaternion SnapRotation => View.SnapRotation;

        /// <summary>
        /// blurtToRemove is set to the previous occupant even when placing fails; with forceRemove
        /// the occupant is replaced, and the caller must handle the one returned.
        /// </summary>
        public bool TryPlaceBlurt(IBlurtController blurt, out IBlurtController blurtToRemove, bool forceRemove = false)
        {
            blurtToRemove = _containedBlurt;
            if(_containedBlurt != null && !forceRemove)
            {
                return false;
            }

            _containedBlurt = blurt;
            return true;
        }

        public IBlurtController TryRemoveBlurt()
        {
            IBlurtController blurt = _containedBlurt;
            _containedBlurt = null;

            return blurt;
        }

        /// <summary>
        /// The key says whether a blurt is held, and the value is that blurt or null.
        /// </summary>
        public KeyValuePair<bool, IBlurtController> IsBlurtContained()
        {
            return new KeyValuePair<bool, IBlurtController>(_containedBlurt != null, _containedBlurt);
        }

        #region Fields
        private IBlurtController _containedBlurt = null;
        #endregion
    }
}
