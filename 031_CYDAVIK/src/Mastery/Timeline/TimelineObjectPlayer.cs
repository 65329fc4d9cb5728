/*
 * Wraps one PlayableDirector on its own spawned GameObject and gives promise-based playback for a
 * single timeline. The constructor builds the object, binds the timeline's tracks through the
 * decoder and sets up custom clips. Play returns a promise that resolves when the director raises
 * stopped or when Stop is called, and after a natural stop the player disposes itself if
 * DisposeOnComplete is set. Pause, Resume and SkipToEnd act only while IsPlaying is true.
 */
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    /// <summary>
    /// Used to play individual timelines in a global timeline context
    /// </summary>
    public class TimelineObjectPlayer : ITimelineObjectPlayer
    {
        private bool _isPlaying;
        private bool _disposeOnComplete = true;
        private PlayableDirector _playableDirector;
        /// <summary>
        /// Replaced on each Play and resolved by Stop or TimelineDone.
        /// </summary>
        private IPromise _playingPromise;
        public bool DisposeOnComplete { get => _disposeOnComplete; set => _disposeOnComplete = value; }

        public TimelineObjectPlayer(TimelineSetupData data, Transform spawnPath, ITimelineSetupDecoder timelineSetupDecoder, TimelineMetadata timelineMetadata, bool disposeOnComplete)
        {
            DisposeOnComplete = disposeOnComplete;
            // The new object takes the setup data's name and sits at the origin of spawnPath with
            // identity rotation and unit scale.
            GameObject gameObject = new GameObject(data.name);
            gameObject.transform.SetParent(spawnPath);
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;
            gameObject.AddComponent<PlayableDirector>();
            _playableDirector = gameObject.GetComponent<PlayableDirector>();
            _playableDirector.playableAsset = data.TimelineAsset;

            // Each TrackInfoList entry is bound by key unless the metadata has a non-null MuteList
            // containing that key; for example, keys Hero and Music with MuteList [Music] bind
            // only Hero and leave Music unbound.
            if (timelineMetadata != null)
            {
                List<string> muteList = timelineMetadata.MuteList;

                foreach (TimelineSetupReference trackInfo in data.TrackInfoList)
                {
                    if (muteList == null)
                    {
                        TimelineUtils.SetBinding(_playableDirector, trackInfo.Key, timelineSetupDecoder.GetObject(trackInfo.LookupReference));
                    }
                    else if (!muteList.Contains(trackInfo.Key))
                    {
                        TimelineUtils.SetBinding(_playableDirector, trackInfo.Key, timelineSetupDecoder.GetObject(trackInfo.LookupReference));
                    }
                }
            }
            else
            {
                foreach (TimelineSetupReference trackInfo in data.TrackInfoList)
                {
                    TimelineUtils.SetBinding(_playableDirector, trackInfo.Key, timelineSetupDecoder.GetObject(trackInfo.LookupReference));
                }
            }

            //Iterate through tracks in timeline that already exist in clips
            foreach (var trackAsset in data.TimelineAsset.GetOutputTracks())
            {
                // Each clip whose asset is a TimelineClipBase receives the decoder and the data's
                // ReferenceList; other clip assets are left untouched.
                foreach (var clip in trackAsset.GetClips())
                {
                    if (clip.asset is TimelineClipBase tcb && tcb != null)
                    {
                        tcb.Setup(timelineSetupDecoder, data.ReferenceList);
                    }
                }
            }
        }

        public PlayableDirector PlayableDirector { get => _playableDirector; }
        public bool IsPlaying { get => _isPlaying; private set => _isPlaying = value; }

        /// <summary>
        /// Playing is only allowed if not already playing
        /// </summary>
        public IPromise Play()
        {
            if (!IsPlaying)
            {
                _playingPromise = new Promise();
                // The handler is removed before it is attached, so replaying the same player
                // keeps a single TimelineDone call.
                _playableDirector.stopped -= OnDirectorStopped;
                _playableDirector.stopped += OnDirectorStopped;
                IsPlaying = true;
                _playableDirector.Play();
                return _playingPromise;
            }
            // A second Play while running neither restarts nor waits on the current run; it
            // returns an already resolved promise.
            Debug.LogWarning("Already playing, cannot play twice.");
            return Promise.Resolved();
        }
        public void Pause()
        {
            if (IsPlaying)
            {
                _playableDirector.Pause();
            }
        }
        public void Resume()
        {
            if (IsPlaying)
            {
                _playableDirector.Resume();
            }
        }
        public void SkipToEnd()
        {
            // The loop evaluates the graph at each step instead of jumping straight to the end;
            // for example, duration 2.0 with a 0.5 delta evaluates at 0.5, 1.0, 1.5 and 2.0, then
            // once more at exactly 2.0. This method alone neither clears IsPlaying nor resolves
            // the play promise.
            if (IsPlaying)
            {
                double trackDuration = _playableDirector.duration;
                //in some cases we need to iterate to fully EVALUATE the graphe, reaching a point past halfway it seem (not done 1/4)
                while (_playableDirector.time < trackDuration)
                {
                    _playableDirector.time += Time.unscaledDeltaTime;
                    _playableDirector.Evaluate();
                }
                //Finally ensure we hit the last frame
                _playableDirector.time = trackDuration;
                _playableDirector.Evaluate();
            }
        }

        public void Dispose()
        {
            // Stop(false) ends a running playback and resolves its promise without calling back
            // into Dispose; a second Dispose finds nothing playing and a null director, so it does
            // nothing.
            Stop(false);
            if (_playableDirector != null)
            {
                GameObject.Destroy(_playableDirector.gameObject);
            }
            _playableDirector = null;
        }
        /// <summary>
        /// disposeNow defaults to true, so a plain Stop() also destroys the spawned object, and it
        /// disposes even when nothing is playing.
        /// </summary>
        public void Stop(bool disposeNow = true)
        {
            if (IsPlaying)
            {
                // Stop raises the stopped event, so the handler is detached first: IsPlaying is
                // cleared and the promise resolved directly after it.
                _playableDirector.stopped -= OnDirectorStopped;
                _playableDirector.Stop();
                IsPlaying = false;
                _playingPromise.Resolve();
            }

            if (disposeNow)
            {
                Dispose();
            }
        }
        /// <summary>
        /// Reached only through the stopped handler, which Play attaches and Stop detaches; it
        /// resolves the promise first and then disposes if DisposeOnComplete is set.
        /// </summary>
        private void TimelineDone()
        {
            IsPlaying = false;
            _playingPromise.Resolve();

            if (DisposeOnComplete)
            {
                Dispose();
            }
        }

        private void OnDirectorStopped(PlayableDirector playableDirector)
        {
            TimelineDone();
        }
    }
}
