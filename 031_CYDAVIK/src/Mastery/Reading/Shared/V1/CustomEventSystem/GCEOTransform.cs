/*
 * On its event, writes position, rotation and scale to a Transform's local properties, with each
 * one either replacing the current value or adding to it.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
    public class GCEOTransform : GameCustomEventObject
    {
        [SerializeField] private bool _useSelf;
        [SerializeField] private Transform _trans;
        
        [Space]
        [SerializeField] private bool _setPos;
        [SerializeField] private Vector3 _posValue = new Vector3(0, 0, 0);
        [SerializeField] private bool _moveLocal;
        [Space]
        [SerializeField] private bool _setRot;
        [SerializeField] private Vector3 _rotValue = new Vector3(0, 0, 0);
        [SerializeField] private bool _rotateLocal;
        [Space]
        [SerializeField] private bool _setScale;
        [SerializeField] private Vector3 _scaleValue = new Vector3(1, 1, 1);
        [SerializeField] private bool _scaleLocal;

        protected override void OnEnable()
        {
            base.OnEnable();

            // This is resolved on each enable, so any Inspector-assigned target is overridden
            // while _useSelf is on.
            if(_useSelf)
            {
                _trans = this.gameObject.transform;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        public override void TriggerMyLocalEvent()
        {
            base.TriggerMyLocalEvent();

            // All three writes go to local-space properties; the _moveLocal, _rotateLocal and
            // _scaleLocal flags only choose between adding and replacing.
            if (_setPos) _trans.localPosition = AddValues(_trans.localPosition, _posValue, _moveLocal);
            // Rotation works on Euler angles: with _rotateLocal on, a current (0, 30, 0) plus a
            // _rotValue of (0, 90, 0) becomes (0, 120, 0).
            if(_setRot) _trans.localEulerAngles = AddValues(_trans.localRotation.eulerAngles, _rotValue, _rotateLocal);
            if (_setScale) _trans.localScale = AddValues(_trans.localScale, _scaleValue, _scaleLocal);
        }

        /// <summary>
        /// Returns start + goal when isLocal is true and goal alone otherwise; for example, start
        /// (1, 2, 3) and goal (0, 1, 0) give (1, 3, 3) or (0, 1, 0).
        /// </summary>
        public Vector3 AddValues(Vector3 start, Vector3 goal, bool isLocal)
        {
            Vector3 newScale;

            if (isLocal)
            {
                newScale = start + goal;
            }
            else
            {
                newScale = goal;
            }

            return newScale;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _trans = null;
        }
    }
}
