/*
 * Setup reference whose type is fixed to AudioSource, with an accessor that fetches the referenced
 * object as an AudioSource.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class TimelineSetupReference_AudioSource : TimelineSetupReference
    {
        public TimelineSetupReference_AudioSource() : base()
        {
            _type = TimelineReferenceType.AudioSource;
            _isTypeLocked = true;
        }
        public override TimelineReferenceType Type
        {
            get => _type;
        }

        /// <summary>
        /// Delegates to the base GetObject&lt;AudioSource&gt;, passing isNullAllowed through
        /// unchanged.
        /// </summary>
        public AudioSource AudioSource(bool isNullAllowed = false)
        {
            return GetObject<AudioSource>(isNullAllowed);
        }
    }
}
