/*
 * Timeline track that binds a GameObject and hosts TemplateClip clips.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
    [TrackColor(0.0666f, 0.4705f, 0.8f)]
    [TrackBindingType(typeof(GameObject))]
    [TrackClipType(typeof(TemplateClip))]
    public class TemplateTrack : TrackAsset
    {
    }
}
