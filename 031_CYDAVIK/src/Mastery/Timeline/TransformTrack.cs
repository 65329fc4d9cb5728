/*
 * Timeline track bound to a Transform that accepts the fixed-value, blend and match transform
 * clips on the same track.
 */
using UnityEngine.Timeline;
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    [TrackColor(0.0666f, 0.4705f, 0.8f)]
    [TrackBindingType(typeof(Transform))]
    [TrackClipType(typeof(TransformControlClip))]
    [TrackClipType(typeof(TransformBlendClip))]
    [TrackClipType(typeof(TransformMatchClip))]
    public class TransformTrack : TrackAsset
    {
        
    }
}
