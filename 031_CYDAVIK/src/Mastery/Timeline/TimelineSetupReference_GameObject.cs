/*
 * Setup reference whose type is fixed to GameObject, with an accessor that fetches the referenced
 * object as a GameObject.
 */
using System;
using UnityEngine;
namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class TimelineSetupReference_GameObject : TimelineSetupReference
    {
        public TimelineSetupReference_GameObject() : base()
        {
            _type = TimelineReferenceType.GameObject;
            _isTypeLocked = true;
        }
        public override TimelineReferenceType Type
        {
            get => _type;
        }

        /// <summary>
        /// Delegates to the base GetObject&lt;GameObject&gt;, passing isNullAllowed through
        /// unchanged.
        /// </summary>
        public GameObject GameObject(bool isNullAllowed = false)
        {
            return GetObject<GameObject>(isNullAllowed);
        }
    }
}
