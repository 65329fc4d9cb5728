/*
 * Timeline track bound to an AudioSource that accepts the control, random and sequence audio clip
 * types, each of which drives the bound source through its own behaviour.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Scripting.APIUpdating;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [TrackColor(1f, 0.5176471f, 0.003921569f)]
    [TrackBindingType(typeof(AudioSource))]
    [TrackClipType(typeof(AudioSourceControlClip))]
    [TrackClipType(typeof(AudioSourceRandomClip))]
    [TrackClipType(typeof(AudioSourceSequenceClip))]
    public class AudioSourceTrack : TrackAsset
    {
        
    }
}
