/*
 * Forwards helping-hand commands to its view; only enabling also writes state, recording the flag
 * in the model.
 */
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TrackTracer.HelpingHand
{
    internal class HelpingHandController : Controller<IHelpingHandModel, IHelpingHandView>, IHelpingHandController
    {
        #region Public Functions
        /// <summary>
        /// The model flag is set before the view is shown or hidden, so it matches what was asked
        /// even while the view reacts.
        /// </summary>
        public void Enable(bool toEnable)
        {
            Model.IsEnabled = toEnable;

            View.Show(toEnable);
        }
        
        public void HoverWorldPoint(Vector3 worldPoint, bool punch = false)
        {
            View.HoverWorldPoint(worldPoint, punch);
        }
        
        public void HoverWorldTransform(Transform worldTransform, bool punch = false, bool follow = false)
        {
            View.HoverWorldTransform(worldTransform, punch, follow);
        }
        
        public void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null)
        {
            View.Drag(fromPosition, toPosition, follow, transformToFollow);
        }

        public void StopHover()
        {
            View.StopHover();
        }

        /// <summary>
        /// Passes the punch flag and loop count to the view unchanged.
        /// </summary>
        public void PunchScale(bool toPunch, int loops)
        {
            View.PunchScale(toPunch, loops);
        }
        #endregion
    }
}
