/*
 * Plain data holders with no logic: track names to mute, plus audio clip replacements keyed by
 * track or clip names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    public class TimelineMetadata
    {
        public List<string> MuteList;
        public List<TimelineSwappableAudioClip> SwappableAudioClips;
        public List<TimelineSettableAudioSourceSequence> SettableAudioSourceSequences;
        public List<TimelineSettableAudioSourceClip> SettableAudioSourceClips;
    }

    /// <summary>
    /// Its fields line up with the trackName, clipName and newClip arguments of
    /// TimelineUtils.SwapAudioClip.
    /// </summary>
    public class TimelineSwappableAudioClip
    {
        public string TrackName;
        public string ClipName;
        public AudioClip AudioClipToSwapTo;
    }

    /// <summary>
    /// Its fields line up with the clipName and clip list arguments of
    /// TimelineUtils.SetAudioSourceSequence.
    /// </summary>
    public class TimelineSettableAudioSourceSequence
    {
        public string ClipName;
        public List<AudioClip> AudioClipSequence;
    }
    
    public class TimelineSettableAudioSourceClip
    {
        public string ClipName;
        public AudioClip AudioClip;
    }
}
