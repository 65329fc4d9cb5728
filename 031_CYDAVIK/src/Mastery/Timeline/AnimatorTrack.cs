/*
 * Declares a timeline track, bound to an Animator, that accepts parameter-setting clips and
 * state-transition clips.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline {
	[TrackColor( 0.094117652f, 0.50196081f, 0.65490198f)]
	[TrackBindingType(typeof(Animator))]
	[TrackClipType(typeof(AnimatorControlClip))]
	[TrackClipType(typeof(AnimatorTransitionClip))]
	public class AnimatorTrack : TrackAsset {
		
	}

}
