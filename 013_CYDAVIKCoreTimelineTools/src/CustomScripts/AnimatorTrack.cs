/*
 * Timeline track that binds to an Animator and accepts both Animator parameter clips and Animator
 * transition clips.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [TrackColor(0.09411765f, 0.5019608f, 0.654902f)]
    [TrackBindingType(typeof(UnityEngine.Animator))]
    [TrackClipType(typeof(AnimatorControlClip))]
    [TrackClipType(typeof(AnimatorTransitionClip))]
    public class AnimatorTrack : TrackAsset
    {
        
    }
}
