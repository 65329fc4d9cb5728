/*
 * Timeline track that binds a GameObject and accepts GameObjectControlClip clips.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
    [TrackColor(0.0000f, 0.5960f, 0.1294f)]
    [TrackBindingType(typeof(GameObject))]
    [TrackClipType(typeof(GameObjectControlClip))]
    public class GameObjectTrack : TrackAsset
    {
        
    }
}
