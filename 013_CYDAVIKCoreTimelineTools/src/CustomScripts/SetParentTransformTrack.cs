/*
 * Declares a Timeline track of SetParentTransformClip clips bound to a Transform.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [TrackClipType(typeof(SetParentTransformClip))]
    [TrackBindingType(typeof(Transform))]
    public class SetParentTransformTrack : TrackAsset
    {
    }
}
