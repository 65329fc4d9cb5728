using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.Handlers
{
    /// <summary>
    /// Signal handler for triggering pauses and replays in a Unity timeline
    /// </summary>
    public class PauseReplaySignalHandler : SignalHandler<ShouldReplaySectionDelegate>
    {
        /// <summary>
        /// Name for cross-referencing
        /// </summary>
        public static string PausePointSignalAssetName = "PausePointSignal";
        /// <summary>
        /// Name for cross-referencing
        /// </summary>
        public static string ReplayPointSignalAssetName = "ReplayPointSignal";

        /// <summary>
        /// Name of the signal asset that triggers a pause
        /// </summary>
        public override string SignalAssetName => PausePointSignalAssetName;

        /// <summary>
        /// call necessary methods to either continue playable director or replay
        /// </summary>
        /// <param name="signalEmitter"></param>
        protected override void InvokeCallback(SignalEmitter signalEmitter) 
        {
            // Fire-and-forget call. The async method continues after this returns, so a later
            // notification can start a second wait while the first is still pending.
            WaitForContinueOrReplay(signalEmitter);
        }
        
        
        /// <summary>
        /// Wait for either continue or replay to be invoked
        /// </summary>
        /// <param name="triggerSignal"></param>
        private async void WaitForContinueOrReplay(SignalEmitter triggerSignal)
        {
            //Warn user about there being no listener
            if (SignalListener == null)
            {
                // Returns before pausing, so with no listener the timeline simply keeps playing.
                Debug.LogWarning("Cannot replay timeline section. SlideshowPausePointHandler.SignalListener delegate is null.");
                return;
            }
            
            //Pause Play
            var root = PlayableDirector.playableGraph.GetRootPlayable(0);
            // Speed zero on the root playable freezes the graph while the listener decides what to
            // do.
            root.SetSpeed(0f);

            //What to do?
            var replay = await SignalListener.Invoke();
            
            // When the listener answers false, playback resumes from the point where it was
            // paused.
            if (replay)
            {
                try
                {
                    //if replay ... Get all the clips in the track
                    var markers = triggerSignal.parent.GetMarkers().Where(o => o.GetType() == typeof(SignalEmitter) || o.GetType().IsSubclassOf(typeof(SignalEmitter)))
                        .OrderBy(o=>o.time).ToList();
                    // Markers are sorted by time, so the index reflects timeline order. If the
                    // trigger is not found, the index is -1 and the backward search is skipped.
                    var triggerIndex = markers.IndexOf(triggerSignal);
                
                    //Go backwards in the track starting from the triggering clip
                    var replayStartIndex = -1;
                    // Searches backwards, so the nearest replay point before the trigger wins.
                    for (var i = triggerIndex-1; i >= 0; i--)
                    {
                        //Get timeline clip at index [i]
                        var clipAtIndex = markers[i] as SignalEmitter;
                        
                        //If clipAtIndex has replay identifier
                        var hasReplayIdentifier = TimelineHelpers.CheckSignalAssetName(clipAtIndex, ReplayPointSignalAssetName);
                        if (hasReplayIdentifier)
                        {
                            replayStartIndex = i;
                            break;
                        }
                    }

                    // With no earlier replay point, playback restarts from the beginning.
                    if (replayStartIndex == -1)
                    {
                        PlayableDirector.playableGraph.GetRootPlayable(0).SetTime(0);
                    }
                    else
                    {
                        PlayableDirector.playableGraph.GetRootPlayable(0).SetTime(markers[replayStartIndex].time);
                    }
                }
                catch (System.Exception e)
                {
                    // Errors are only logged, and playback still resumes below.
                    Debug.LogError(e);
                }
            }
            
            //Unpause
            root.SetSpeed(1f);
            // Evaluate applies the new time immediately instead of waiting for the next frame.
            PlayableDirector.Evaluate();
        }
    }
}
