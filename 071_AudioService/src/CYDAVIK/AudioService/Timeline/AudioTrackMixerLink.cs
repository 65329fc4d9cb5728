using System;
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.AudioService.Timeline
{
    /// <summary>
    /// A serialized link between one timeline audio track, the AudioSource it is bound to, and a
    /// mixer group.
    /// </summary>
    [Serializable]
    public class AudioTrackMixerLink
    {
        /// <summary>
        /// Null when the track is missing or destroyed.
        /// </summary>
        public string TrackName => Track != null ? Track.name : null;
        public MixerGroupNames MixerGroupName;
        /// <summary>
        /// If true then AudioServce will change the output mixer group on this audio track to the track name provided on startup of the AudioService. There won't be any modification to the value of the MixerGroupName on this link data, so it will slightly affect whatever is provided in the editor and what is overridden at run-time.
        /// </summary>
        public bool ToAssignToMixerGroupAtRuntime = true;
        [SerializeField]
        internal TrackAsset Track;
        [SerializeField]
        internal AudioSource AudioSource;

        /// <summary>
        /// Links made by the linker always use AmbientSFX as the default group.
        /// </summary>
        public AudioTrackMixerLink(TrackAsset track, AudioSource audioSource, MixerGroupNames mixerGroupNames)
        {
            Track = track;
            AudioSource = audioSource;
            MixerGroupName = mixerGroupNames;
        }
    }
}
