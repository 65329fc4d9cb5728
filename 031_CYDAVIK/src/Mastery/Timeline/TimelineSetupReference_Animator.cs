/*
 * Setup reference whose type is fixed to Animator, with an accessor that fetches the referenced
 * object as an Animator.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class TimelineSetupReference_Animator : TimelineSetupReference
    {
        public TimelineSetupReference_Animator() : base()
        {
            _type = TimelineReferenceType.Animator;
            _isTypeLocked = true;
        }
        public override TimelineReferenceType Type
        {
            get => _type;
        }

        /// <summary>
        /// Delegates to the base GetObject&lt;Animator&gt;, passing isNullAllowed through
        /// unchanged.
        /// </summary>
        public Animator Animator(bool isNullAllowed = false)
        {
            return GetObject<Animator>(isNullAllowed);
        }
    }
}
