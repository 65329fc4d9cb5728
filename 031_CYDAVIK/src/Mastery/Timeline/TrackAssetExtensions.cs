/*
 * Maps a track asset to the setup reference type for its track class, or to null when that class
 * is unsupported.
 */
using UnityEngine.Timeline;
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    public static class TrackAssetExtensions
    {
        public static TimelineReferenceType? GetTimelineReferenceType(this TrackAsset trackAsset, bool isVerbose = true)
        {
            // Types are compared exactly, so a subclass of one of these track classes does not
            // match and falls through to null.
            if (trackAsset.GetType() == typeof(AudioSourceTrack))
            {
                return TimelineReferenceType.AudioSource;
            }
            else if (trackAsset.GetType() == typeof(TransformTrack))
            {
                return TimelineReferenceType.Transform;
            }
            else if (trackAsset.GetType() == typeof(GameObjectTrack))
            {
                return TimelineReferenceType.GameObject;
            }
            else if (trackAsset.GetType() == typeof(AnimatorTrack))
            {
                return TimelineReferenceType.Animator;
            }
            // The warning is logged only when isVerbose is true; null is returned either way.
            if (isVerbose)
            {
                Debug.LogWarning("Unsupported Track Type: Track type " + trackAsset.GetType() + " is not currently supported. Add support in TimelineReferenceType.cs");
            }
            return null;
        }
    }
}
