using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools
{
    /// <summary>
    /// Static helpers for reading a timeline's length and for finding or trimming signal emitters
    /// on a track.
    /// </summary>
    public static class TimelineHelpers
    {
        /// <summary>
        /// Get duration of a TimelineAsset
        /// </summary>
        /// <param name="timelineAsset"></param>
        /// <returns></returns>
        public static float GetDuration(TimelineAsset timelineAsset)
        {
            // A null asset reports a length of zero instead of throwing.
            if (timelineAsset == null)
                return 0f;
            
            // The asset stores its duration in seconds as a double, and callers receive it
            // narrowed to a float.
            return (float)timelineAsset.duration;
        }
        
        /// <summary>
        /// Check if the singal emitter has asset with name
        /// </summary>
        /// <param name="signalEmitter"></param>
        /// <param name="signalName"></param>
        /// <returns></returns>
        public static bool CheckSignalAssetName(SignalEmitter signalEmitter, string signalName)
        {
            // Stays false when the emitter or its signal asset is null, so a missing asset never
            // matches any name.
            var result = false;
            
            if (signalEmitter != null && signalEmitter.asset != null)
            {
                // Compares the signal asset's object name by ordinal string equality, so case and
                // spacing must match exactly.
                result = signalEmitter.asset.name == signalName;
            }

            return result;
        }
        
        /// <summary>
        /// Get SignalEmitter from a track
        /// </summary>
        /// <param name="track"></param>
        /// <param name="signalAssetName"></param>
        /// <typeparam name="TSignalEmitter"></typeparam>
        /// <returns></returns>
        public static List<TSignalEmitter> GetSignalEmittersFromTrack<TSignalEmitter>(TrackAsset track, string signalAssetName) where TSignalEmitter : SignalEmitter
        {
            // Always returns a list, which is empty when the track is null or no marker qualifies.
            List<TSignalEmitter> signalList = new List<TSignalEmitter>();
            
            if (track != null)
            {
                //Get all markers on the track
                var markers = track.GetMarkers();

                //Get emitters of the exact type
                if (typeof(TSignalEmitter).IsSubclassOf(typeof(SignalEmitter)))
                {
                    // Subclass branch: keeps only markers whose runtime type is exactly
                    // TSignalEmitter. A further-derived type is skipped, and the signal name is
                    // not checked.
                    foreach (var marker in markers)
                    {
                        if (marker.GetType() == typeof(TSignalEmitter))
                        {
                            signalList.Add(marker as TSignalEmitter);
                        }
                    }
                }
                else
                {
                    // Reached only when TSignalEmitter is SignalEmitter itself. Selection is then
                    // by signal asset name, and any emitter type carrying that name qualifies.
                    foreach (var marker in markers)
                    {
                        if (CheckSignalAssetName(marker as SignalEmitter, signalAssetName))
                        {
                            signalList.Add(marker as TSignalEmitter);
                        }
                    }
                }
            }

            return signalList;
        }
        
        /// <summary>
        /// Prune extra emitters on a track
        /// </summary>
        /// <param name="track"></param>
        /// <param name="signalAssetName"></param>
        /// <param name="allowedCount"></param>
        /// <typeparam name="TSignalEmitter"></typeparam>
        public static void PruneExtraEmitters<TSignalEmitter>(TrackAsset track, string signalAssetName, int allowedCount) where TSignalEmitter : SignalEmitter
        {
            // Collects emitters with the same type and name rules the overload below applies.
            var emitters = GetSignalEmittersFromTrack<TSignalEmitter>(track, signalAssetName);
            PruneExtraEmitters(track, signalAssetName, allowedCount, emitters);
        }

        /// <summary>
        /// Prune extra emitters on a track
        /// </summary>
        /// <param name="track"></param>
        /// <param name="signalAssetName"></param>
        /// <param name="allowedCount"></param>
        /// <param name="emitters"></param>
        /// <typeparam name="TSignalEmitter"></typeparam>
        public static void PruneExtraEmitters<TSignalEmitter>(TrackAsset track, string signalAssetName, int allowedCount, 
            List<TSignalEmitter> emitters) where TSignalEmitter : SignalEmitter
        {
            // Counts removals only for the log message at the end.
            var deletedCount = 0;
            
            if (typeof(TSignalEmitter).IsSubclassOf(typeof(SignalEmitter)))
            {
                //Delete emitters beyond the allowed count
                var totalCount = emitters.Count;
                // Reverses the caller's list in place, so deletion starts from the end of the list
                // and the earliest entries are the ones kept. With five emitters and allowedCount
                // 2, the last three are deleted.
                emitters.Reverse();
                foreach (var emitter in emitters)
                {
                    // If the count is already within the limit, nothing is deleted. If
                    // allowedCount is zero or less, every emitter is deleted.
                    if (totalCount <= allowedCount)break;
                    track.DeleteMarker(emitter);
                    totalCount--;
                    deletedCount++;
                }
            }
            else
            {
                //Delete emitters with the signal name beyond the allowed count
                var namedEmitters = new List<SignalEmitter>();
                // Also reverses the caller's list in place, so the caller sees the reversed order
                // afterwards.
                emitters.Reverse();
                foreach (var emitter in emitters)
                {
                    // Filters again by signal name, so a list that was gathered without a name
                    // check is trimmed only among the emitters whose name matches.
                    if (CheckSignalAssetName(emitter, signalAssetName))
                    {
                       namedEmitters.Add(emitter);
                    }
                }

                var namedCount = namedEmitters.Count;
                foreach (var namedEmitter in namedEmitters)
                {
                    if (namedCount <= allowedCount)break;
                    track.DeleteMarker(namedEmitter);
                    namedCount--;
                    deletedCount++;
                }
            }

            // Logs only when at least one marker was removed.
            if (deletedCount > 0)
                Debug.Log($"{typeof(TSignalEmitter)} named {track.name}: Deleted {deletedCount} extra Signal Emitters of type {signalAssetName}. Only {allowedCount} is allowed.");
        }
    }
}
