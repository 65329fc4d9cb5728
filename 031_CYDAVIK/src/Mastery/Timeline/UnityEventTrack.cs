/*
 * Timeline track for UnityEventClip clips. It declares no binding type, so it takes no bound
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
    [TrackColor(0.0666f, 0.4705f, 0.8f)]
    [TrackClipType(typeof(UnityEventClip))]
    public class UnityEventTrack : TrackAsset
    {
        
    }
}
