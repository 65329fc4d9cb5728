/*
 * Setup reference whose type is fixed to Transform, with an accessor that fetches the referenced
 * object as a Transform.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class TimelineSetupReference_Transform : TimelineSetupReference
    {
        public TimelineSetupReference_Transform() : base()
        {
            _type = TimelineReferenceType.Transform;
            _isTypeLocked = true;
        }
        public override TimelineReferenceType Type
        {
            get => _type;
        }

        /// <summary>
        /// Delegates to the base GetObject&lt;Transform&gt;, passing isNullAllowed through
        /// unchanged.
        /// </summary>
        public Transform Transform(bool isNullAllowed = false)
        {
            return GetObject<Transform>(isNullAllowed);
        }
    }
}
