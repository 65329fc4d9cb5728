/*
 * Static helpers that find tracks, bindings and clips on a PlayableDirector's timeline by name,
 * then change them at runtime by muting, binding objects, and replacing audio clips or sequences.
 * The lookups go through GetBindingNames, GetTrackByName and GetClipByName, which log and return
 * null or a default binding when nothing matches. The mute and clip setters write to the
 * TimelineAsset's own track and clip objects, and SwapAudioClip is the one method that
 * re-evaluates and rebuilds the director's graph.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Playables;
using UnityEngine;
using UnityEngine.Timeline;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Timeline
{
    public class TimelineUtils : MonoBehaviour
    {
        /// <summary>
        /// Collects the stream name of every output of the director's asset, in order and with
        /// duplicates kept, so callers can count repeats.
        /// </summary>
        public static List<string> GetBindingNames(PlayableDirector director)
        {
            var outputNameList = new List<string>();

            foreach (PlayableBinding output in director.playableAsset.outputs)
            {
                outputNameList.Add(output.streamName);
            }

            return outputNameList;
        }

        public static TimelineClip GetClipByName(PlayableDirector director, string clipName)
        {
            var matchingClips = new List<TimelineClip>();
            // A director holding a playable asset that is not a timeline is treated like one with
            // none.
            var timeline = director.playableAsset as TimelineAsset;

            if (timeline == null)
            {
                Debug.LogErrorFormat(director.gameObject, "No timeline assigned on <color=white>{0}</color>.", director.name);
                return null;
            }

            // Every clip on every output track is compared by display name, so matches on
            // different tracks are all collected.
            var tracks = timeline.GetOutputTracks();

            foreach (var track in tracks)
            {
                var clips = track.GetClips();

                foreach (var clip in clips)
                {
                    if (clip.displayName == clipName)
                    {
                        matchingClips.Add(clip);
                    }
                }
            }

            if (matchingClips.Count == 0)
            {
                Debug.LogErrorFormat(director.gameObject, "No clip named <color=white>{0}</color> on <color=white>{1}</color>.", clipName, director.name);
                return null;
            }

            // Duplicates only cause a warning; the first match in track order is returned. For
            // example, two clips named Intro on the first and third tracks yield the one on the
            // first track.
            if (matchingClips.Count > 1)
            {
                Debug.LogWarningFormat(director.gameObject, "Found more than one clip named <color=white>{0}</color> on <color=white>{1}</color>. First one found was returned.", clipName, director.name);
            }

            return matchingClips[0];
        }
        
        /// <summary>
        /// Get the playable binding from the supplied timeline and track name
        /// </summary>
        /// <param name="director">A reference to the supplied timeline</param>
        /// <param name="trackName">The track name on the supplied timeline</param>
        /// <returns>The PlayableBinding associated with the supplied track</returns>
        public static PlayableBinding GetTrackByName(PlayableDirector director, string trackName)
        {
            // Starts as a default binding, whose sourceObject is null, and is returned unchanged
            // when the name is missing or repeated.
            PlayableBinding binding = new PlayableBinding();

            List<string> bindingNames = GetBindingNames(director);

            if (!bindingNames.Contains(trackName))
            {
                Debug.LogErrorFormat("No binding matches name '{0}' on {1}. No assignment made.", trackName, director.name);
                return binding;
            }

            // Counts exact matches and stops at the second. For example, names [Audio, Cam, Audio]
            // with trackName Audio reach a count of 2 at the third entry and return the default
            // binding.
            int count = 0;

            foreach (string bindingName in bindingNames)
            {
                if (bindingName == trackName)
                {
                    count++;
                }

                if (count > 1)
                {
                    Debug.LogErrorFormat("Found multiple bindings with name '{0}' on {1}. No assignment made.", trackName, director.name);
                    return binding;
                }
            }

            // The name is now known to be unique, so the first output with it is the match.
            foreach (var output in director.playableAsset.outputs)
            {
                if (output.streamName == trackName)
                {
                    binding = output;
                    break;
                }
            }

            return binding;
        }
        
        /// <summary>
        /// Find and mute the requested Track.
        /// </summary>
        /// <param name="pd">The PlayableDirector component holding the Timeline.</param>
        /// <param name="trackName">The requested track name to mute.</param>
        public static void MuteTimelineTrack(PlayableDirector pd, string trackName)
        {
            // Casts without a check, so the director must hold a TimelineAsset. Only the first
            // output track with the name is muted before the method returns.
            foreach (var track in ((TimelineAsset)pd.playableAsset).GetOutputTracks())
            {
                if (track.name == trackName)
                {
                    track.muted = true;
                    return;
                }
            }

            Debug.LogError("No track found named: " + trackName);
        }

        /// <summary>
        /// Unmute all tracks found on supplied timeline.
        /// </summary>
        /// <param name="pd">The PlayableDirector component holding the Timeline.</param>
        public static void UnmuteAllTimelineTracks(PlayableDirector pd)
        {
            // Clears the muted flag on every output track, whether or not it was muted.
            foreach (var track in ((TimelineAsset)pd.playableAsset).GetOutputTracks())
            {
                track.muted = false;
            }
        }
        
        /// <summary>
        /// Assigns an AudioClip list to be played sequentially by the named clip.
        /// </summary>
        public static void SetAudioSourceSequence(PlayableDirector director, string clipName, List<AudioClip> audioClipList)
        {
            // An empty list returns before any lookup, leaving the clip unchanged.
            if (audioClipList.Count <= 0)
            {
                Debug.LogWarning("Supplied audio clip list is empty.");
                return;
            }

            var clip = GetClipByName(director, clipName);
            if (clip == null)
            {
                return;
            }

            // The clip's asset is taken as an AudioSourceSequenceClip, and TriggeringClip links it
            // back to the timeline clip that holds it.
            var asset = clip.asset as AudioSourceSequenceClip;
            asset!.TriggeringClip = clip;
            asset.AudioClipSequence = audioClipList;
            
            // The duration is read after the new sequence is assigned. A non-positive value falls
            // back to one second; for example, 0 gives a clip.duration of 1.
            if (asset.duration > 0)
            {
                clip.duration = asset.duration;
            }
            else
            {
                clip.duration = 1;
            }
        }
        
        public static void SetAudioSourceControlClip(PlayableDirector director, string clipName, AudioClip audioClip)
        {
            var clip = GetClipByName(director, clipName);
            if (clip == null)
            {
                return;
            }

            // Same pattern for a single clip: the asset is taken as an AudioSourceControlClip and
            // the timeline clip is resized to the audio length in seconds. For example, a 3.2 s
            // AudioClip gives a 3.2 s clip.
            var asset = clip.asset as AudioSourceControlClip;
            asset!.TriggeringClip = clip;
            asset.AudioClip = audioClip;
            
            clip.duration = audioClip.length;
        }

        public static void SetBinding(PlayableDirector director, string trackName, Object target)
        {
            // A null target is skipped with a warning, so no binding is changed.
            if (target == null)
            {
                Debug.LogWarningFormat("Cannot bind to {0}, supplied object is null.", trackName);
                return;
            }

            // The track's sourceObject is the key that SetGenericBinding uses; when GetTrackByName
            // finds no unique match, it yields the default binding.
            var sourceObject = GetTrackByName(director, trackName).sourceObject;

            director.SetGenericBinding(sourceObject, target);
        }

        public static void SetBinding(PlayableDirector director, Dictionary<string, Object> bindings)
        {
            // Each entry is applied on its own, so a bad name or a null object logs a message and
            // the remaining entries are still bound.
            foreach (var kvp in bindings)
            {
                SetBinding(director, kvp.Key, kvp.Value);
            }
        }
        
        
        /// <summary>
        /// Replace an active clip at runtime. This significantly affects performance, so don't use it often.
        /// </summary>
        /// <param name="director">**Reqd** \n PlayableDirector component</param>
        /// <param name="trackName">**Reqd** \n The Track name the Clip belongs to. </param>
        /// <param name="clipName">**Reqd** \n Name of the Clip to be swapped</param>
        /// <param name="newClip">**Reqd** \n Required reference to the new AudioClip</param>
        public static void SwapAudioClip(PlayableDirector director, string trackName, string clipName, AudioClip newClip)
        {
            var asset = director.playableAsset as TimelineAsset;
            var foundClip = false;

            // Scans every output track, searching only AudioTracks with the exact name. Every clip
            // on them with the given display name is replaced, not just the first.
            foreach (var track in asset!.GetOutputTracks())
            {
                if (track.name == trackName)
                {
                    if (track is AudioTrack audioTrack)
                    {
                        foreach (var clip in audioTrack.GetClips())
                        {
                            if (clip.displayName == clipName)
                            {
                                foundClip = true;
                                ((AudioPlayableAsset)clip.asset).clip = newClip;
                                // Resizes the timeline clip so it spans the new audio's length in
                                // seconds.
                                clip.duration = newClip.length;
                            }
                        }
                    }
                }
            }

            // When nothing matched, the error is logged and the graph is left as it was.
            if (!foundClip)
            {
                Debug.LogError($"Could not find clip to replace: Trackname = {trackName}, ClipName = {clipName}");
                return;
            }
            
            // The graph is evaluated and rebuilt so the director picks up the changed assets and
            // durations.
            director.Evaluate();
            director.RebuildGraph();
        }
    }
}
