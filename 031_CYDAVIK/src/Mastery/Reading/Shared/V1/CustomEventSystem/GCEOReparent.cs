/*
 * Moves a chosen Transform under a new parent, or to the scene root, when its subscribed custom
 * event fires, and can then zero its local position.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
    public class GCEOReparent : GameCustomEventObject
    {
        [SerializeField] private bool _useSelf;
        [SerializeField] private Transform _trans;
        [SerializeField] private Transform _newParent;
        [SerializeField] private bool _keepWorldPos;
        [SerializeField] private bool _parentToWorld;
        [SerializeField] private bool _resetPosition;

        protected override void OnEnable()
        {
            base.OnEnable();
            
            // This is resolved on every enable, so while _useSelf is on, this object's own
            // Transform replaces any target set in the Inspector.
            if (_useSelf)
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

            if(_newParent != null && _trans != null)
            {
                _trans.SetParent(_newParent, _keepWorldPos);
            }

            // This runs after the reparent above, so when both are set the Transform ends up at
            // the scene root.
            if(_parentToWorld) _trans.SetParent(null, _keepWorldPos);

            // This is applied last; at the root, local position equals world position, so the
            // object lands at the world origin.
            if(_resetPosition) _trans.localPosition = new Vector3(0, 0, 0);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _trans = null;

            _newParent = null;
        }
    }
}
