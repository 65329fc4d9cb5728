/*
 * Declares a timeline track, bound to an AudioSource, that accepts the control, random and
 * sequence audio clips.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline {
	[TrackColor(1f, 0.5176471f, 0.003921569f)]
	[TrackBindingType(typeof(AudioSource))]
	[TrackClipType(typeof(AudioSourceControlClip))]
    [TrackClipType(typeof(AudioSourceRandomClip))]
    [TrackClipType(typeof(AudioSourceSequenceClip))]
	public class AudioSourceTrack : TrackAsset { }

}
