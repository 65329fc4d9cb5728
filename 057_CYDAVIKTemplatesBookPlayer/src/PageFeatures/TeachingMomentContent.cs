using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CYDAVIK.Core.TimelineTools.Handlers;
using CYDAVIK.Core.TimelineTools.Markers;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    /// <summary>
    /// Hosts one timeline-driven teaching segment. Initialize runs once to bind tracks and find
    /// buttons, and RunTeachingMoment then plays it and waits for completion or cancellation.
    /// </summary>
    public class TeachingMomentContent : MonoBehaviour
    {
        [SerializeField] protected RectTransform _pointerPrefab;

        [SerializeField]
        protected List<WebFormLinkerReferences> _webFormLinkerReferences = new List<WebFormLinkerReferences>();

        // These strings should stay constant across all template bundles, because materials 
        // may share across bundles and because it is easier to find specific objects in 
        // the hierarchy when searching for object prefixs
        private const string _continueButtonName = "ContinueButton";
        private const string _replayButtonName = "ReplayButton";
        private const string _finishButtonName = "FinishButton";
        private const string _backButtonName = "BackButton";
        private const string _darkOverlayName = "PanelDarkOverlay";
        private const string _progressIndicatorName = "ProgressIndicator";
        private const string _progressIndicatorFilledName = "Filled";
        private const string _progressIndicatorContainerName = "PageIndicator";

        // The user can replay the teaching moment up to three times before clicking finish. 
        // The initial play through counts toward one of the three.
        // e.g. (Initial play) + maximum of 2 replays = 3 total plays
        private const int _maxPlays = 3;

        private List<Button> _continueButtons = new List<Button>();
        private List<Button> _replayButtons = new List<Button>();
        private List<Button> _finishButtons = new List<Button>();
        private List<RectTransform> _progressIndicators = new List<RectTransform>();
        private List<Image> _darkOverlays = new List<Image>();

        private PlayableDirector _playableDirector;
        private OnCompleteSignalHandler _onCompleteSignal;
        private PauseReplaySignalHandler _pauseReplayHandler;

        private bool _timelineIsComplete;
        private bool _waitingForButtonPress;
        private bool _shouldReplayTeachingMoment;

        private int _plays;
        private int _currentStep;
        private int _maxSteps;
        private bool _pressedSkipContinue;

        public void Initialize()
        {
            // Grab the playable director
            // No timeline? Return.
            _playableDirector = GetComponentInChildren<PlayableDirector>();
            // Without a director nothing can play, so the linker references are dropped and setup
            // stops before any button is wired.
            if (_playableDirector == null)
            {
                Debug.LogError("Missing PlayableDirector as child of " + name);
                _webFormLinkerReferences.Clear();

                return;
            }

            // Evaluate playable director to make sure track objects are bound to properly
            _playableDirector.Evaluate();
            // Evaluating first makes the track bindings resolve before the signal handlers and
            // tracks are inspected below.
            _playableDirector.playOnAwake = false;
            // Hold keeps the last frame on screen once the timeline ends, so the finish and replay
            // buttons stay over the final content.
            _playableDirector.extrapolationMode = DirectorWrapMode.Hold;

            // Setup signal handlers		
            _onCompleteSignal = _playableDirector.GetComponent<OnCompleteSignalHandler>();
            if (_onCompleteSignal == null)
            {
                _onCompleteSignal = _playableDirector.gameObject.AddComponent<OnCompleteSignalHandler>();
            }

            // Handlers are reused if present, so assigning the listener replaces any earlier one
            // rather than stacking callbacks.
            _onCompleteSignal.SignalListener = OnTimelineComplete;

            _pauseReplayHandler = _playableDirector.GetComponent<PauseReplaySignalHandler>();
            if (_pauseReplayHandler == null)
            {
                _pauseReplayHandler = _playableDirector.gameObject.AddComponent<PauseReplaySignalHandler>();
            }
            
            // Each pause point signal awaits this method, and its returned bool tells the handler
            // whether to replay from the start.
            _pauseReplayHandler.SignalListener = WaitUntilContinueButtonTapped;

            _continueButtons = SetupButtons(_continueButtonName, OnContinueButtonTapped);
            _replayButtons = SetupButtons(_replayButtonName, OnReplayButtonTapped);
            _finishButtons = SetupButtons(_finishButtonName, OnFinishButtonTapped);
            _darkOverlays = FindObjectsByName<Image>(_darkOverlayName);
            foreach (var d in _darkOverlays)
            {
                d.SetAlpha(0);
            }

            var backButtons = FindObjectsByName<Button>(_backButtonName);
            foreach (var backButton in backButtons)
            {
                backButton.gameObject.SetActive(false);
            }

            _progressIndicators = FindObjectsByName<RectTransform>(_progressIndicatorName);

            // Make sure that the playable director has a signal track and the track is bound to the playable director
            var asset = _playableDirector.playableAsset as TimelineAsset;
            // Signal markers only fire when a SignalTrack is bound to the director's GameObject,
            // where both handlers live.
            var foundSignalTrack = false;
            var foundLinkerTrack = false;

            // Bind any existing SignalTracks to the playable director
            // & look for an existing linker track
            foreach (var track in asset.GetOutputTracks())
            {
                if (track is SignalTrack)
                {
                    _playableDirector.SetGenericBinding(track, _playableDirector.gameObject);
                    foundSignalTrack = true;
                }

                if (track is PlayableTrack)
                {
                    foundLinkerTrack = true;
                }
            }

            // One isn't found so make it
            // They need to exist for the pause and resume feature to work
            if (!foundSignalTrack)
            {
                // The added track is empty, so pause and complete signals still have to be
                // authored on it before anything fires.
                var signalTrack = asset.CreateTrack<SignalTrack>("Pause Signal Track");
                _playableDirector.SetGenericBinding(signalTrack, _playableDirector.gameObject);
            }

            if (!foundLinkerTrack)
            {
                var linkerTrack = asset.CreateTrack<PlayableTrack>("WebForm Linker Track");
            }


            // The GameObject is switched off only after binding, because RunTeachingMoment
            // activates it again just before playing.
            UnMuteSignalTracks();
            // Stop the TeachingMomentContent gameobject until it's time to play from the master timeline
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Includes inactive children, and matches the exact GameObject name. An empty list is
        /// returned with a warning, never null.
        /// </summary>
        private List<TType> FindObjectsByName<TType>(string objectName) where TType : UnityEngine.Object
        {
            var objects = gameObject.GetComponentsInChildren<TType>(true).Where(x => x.name == objectName).ToList();
            if (objects.Count == 0)
            {
                Debug.LogWarning(name + " is missing child RectTransform named " + objectName);
            }

            return objects;
        }

        private List<Button> SetupButtons(string buttonName, UnityEngine.Events.UnityAction callback)
        {
            // Listeners are cleared first so that calling Initialize again never makes one click
            // fire its callback twice.
            var buttons = gameObject.GetComponentsInChildren<Button>(true).Where(x => x.name == buttonName).ToList();

            foreach (var button in buttons)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(callback);
                button.gameObject.SetActive(false);
                button.transform.localScale = Vector3.zero;

                // Account for pivot offset
                // Button scale animations up from the center. Our button layout accounts for the distribution of the 
                // 3 buttons, rather than how the pivot point expands. 
                var rectTransform = button.GetComponent<RectTransform>();
                // Moving the pivot to the centre lets the pop-open scale grow from the middle. The
                // position is shifted back by the same amount so the button does not move.
                // Example: pivot (0,0) on a 200x100 rect gives offset (-0.5,-0.5), and
                // localPosition changes by (+100,+50).
                var pivot = new Vector2(.5f, .5f);
                var pivotOffset = rectTransform.rect.size;
                var offsetFromPivot = rectTransform.pivot - pivot;
                var offsetPosition = new Vector3(offsetFromPivot.x * pivotOffset.x, offsetFromPivot.y * pivotOffset.y);
                rectTransform.pivot = pivot;
                rectTransform.localPosition -= offsetPosition;
            }

            if (buttons.Count == 0)
            {
                Debug.LogWarning(name + " is missing child Button named " + buttonName);
            }

            return buttons;
        }

        // Coroutine that can be invoked once per load to start the length of the timeline
        // and wait for the last signal timeline to fire to end
        public async UniTask RunTeachingMoment(CancellationTokenSource cancellationToken)
        {
            // Resets state so the method can run again on a later load. Buttons and overlays start
            // hidden.
            _timelineIsComplete = false;
            ToggleButtons(_continueButtons, false);
            ToggleButtons(_replayButtons, false);
            ToggleButtons(_finishButtons, false);
            ToggleDarkOverlays(false);

            // Disable any underlaying masks & images -- these were used to generate the audio waveform
            var rawImage = _playableDirector.gameObject.GetComponent<Image>();

            if (rawImage)
            {
                var mask = _playableDirector.gameObject.GetComponent<Mask>();
                if (mask == null || mask.enabled == false)
                {
                    rawImage.enabled = false;
                }
            }

            // Make sure that raycast targets are off on all images but buttons
            RemoveRaycastTargets();
            UnMuteSignalTracks();

            // Play Timeline
            _plays = 1;
            _currentStep = 0;
            _maxSteps = GetPausePointSignalEmitters().Count;
            SetupProgressIndicators();
            IncreaseProgressIndicators();
            gameObject.SetActive(true);
            _playableDirector.Play();

            // Wait until completion
            while (!_timelineIsComplete && !cancellationToken.IsCancellationRequested)
            {
                await UniTask.Yield();
            }

            _playableDirector.Stop();
            gameObject.SetActive(false);
        }

        // Timeline track may have muted the images so this function will 
        // unmute them when reusing the same timeline track
        private void RemoveRaycastTargets()
        {
            var images = gameObject.GetComponentsInChildren<Image>();
            foreach (var image in images)
            {
                // Skip button images
                var button = image.gameObject.GetComponent<Button>();
                if (button != null)
                {
                    // Button images stay clickable while every other image lets touches through to
                    // the buttons.
                    image.raycastTarget = true;
                    continue;
                }

                image.raycastTarget = false;
            }
        }

        private void UnMuteSignalTracks()
        {
            // Toggle all signal tracks to be unMuted
            var asset = _playableDirector.playableAsset as TimelineAsset;
            foreach (var track in asset.GetOutputTracks())
            {
                if (track is SignalTrack)
                {
                    // Flipping muted on and off, then rebuilding the graph, makes the signal
                    // tracks part of the played graph again when the same timeline is reused.
                    track.muted = true;
                    track.muted = false;
                }
            }

            // Rebuild the graph so game object is bound to the timeline properly
            _playableDirector.RebuildGraph();
            _playableDirector.Evaluate();
        }

        private async UniTask<bool> WaitUntilContinueButtonTapped()
        {
            // When there are no continue buttons the pause cannot be released, so it returns false
            // at once instead of hanging.
            if (_continueButtons.Count == 0)
            {
                Debug.LogError("ContinueButton Button is missing. Failed to pause timeline.");
                return false;
            }

            _waitingForButtonPress = true;

            var signalEmitters = GetPausePointSignalEmitters();
            // Last signal in timeline & reached magic point within timeline
            if (_playableDirector.time >= signalEmitters[signalEmitters.Count - 1].time)
            {
                // Replay is offered only while plays remain. Example: on the third play only
                // finish shows.
                if (_plays < _maxPlays)
                {
                    ToggleButtons(_replayButtons, true);
                    ToggleDarkOverlays(true);
                }

                ToggleButtons(_finishButtons, true);
            }
            else
            {
                // Show continue to next section button
                ToggleButtons(_continueButtons, _plays == 1 || CanSkipThisSlide());
                _shouldReplayTeachingMoment = false; // Disregard any events if user skips ahead
            }

            // Either a button tap or a playhead skip from OnContinueButtonTapped releases this
            // wait. Both flags are reset so the next pause starts clean.
            while (_waitingForButtonPress && !_pressedSkipContinue)
            {
                await UniTask.Yield();
            }

            _waitingForButtonPress = false;
            _pressedSkipContinue = false;

            return _shouldReplayTeachingMoment;
        }

        private bool CanSkipThisSlide()
        {
            // Skipping is allowed only on a replay, and only before the last step.
            return _plays > 1 && _currentStep < _maxSteps;
        }

        // Proceed to the next segment to explain a calculation or concept
        // This should NOT be called once the continue buttons should disappear
        // e.g. after strategies are revealed, completed x-amount of plays, etc
        private void OnContinueButtonTapped()
        {
            IncreaseProgressIndicators();
            // Continue stays visible after a tap only during replays where skipping is still
            // allowed.
            ToggleButtons(_continueButtons, _plays != 1 && CanSkipThisSlide());

            // At a pause the tap only releases the wait. Otherwise, during a replay, it jumps the
            // playhead to the next pause point.
            if (_waitingForButtonPress)
            {
                _waitingForButtonPress = false;
                return;
            }

            var pauseSignalEmitters = GetPausePointSignalEmitters();
            foreach (var signalEmitter in pauseSignalEmitters)
            {
                // Found new position to move playhead to
                if (signalEmitter.time > _playableDirector.time)
                {
                    _playableDirector.time = signalEmitter.time;
                    _pressedSkipContinue = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Only the first SignalTrack is read, and its pause points are returned sorted by time.
        /// Returns an empty list if no such track exists.
        /// </summary>
        private List<PausePointSignalEmitter> GetPausePointSignalEmitters()
        {
            var asset = _playableDirector.playableAsset as TimelineAsset;
            foreach (var track in asset.GetOutputTracks())
            {
                if (track is SignalTrack)
                {
                    var pausePointSignalEmitters = new List<PausePointSignalEmitter>();
                    foreach (var marker in track.GetMarkers().Where(x => x is PausePointSignalEmitter).ToList())
                    {
                        var signalEmitter = (PausePointSignalEmitter) marker;
                        pausePointSignalEmitters.Add(signalEmitter);
                    }

                    pausePointSignalEmitters =
                        pausePointSignalEmitters.OrderBy(x => x.time).ToList();
                    return pausePointSignalEmitters;
                }
            }

            return new List<PausePointSignalEmitter>();
        }

        // Callback after user plays the same teaching moment from timeline beginning
        // Animate out buttons
        private void OnReplayButtonTapped()
        {
            // This does not seek the timeline. Returning true from the pending wait lets the pause
            // handler restart playback.
            _plays++;
            _currentStep = 0;
            IncreaseProgressIndicators();
            _shouldReplayTeachingMoment = true;
            _waitingForButtonPress = false;

            ToggleButtons(_replayButtons, false);
            ToggleButtons(_finishButtons, false);
            ToggleButtons(_continueButtons, CanSkipThisSlide());
            ToggleDarkOverlays(false);
        }

        private void ToggleButtons(List<Button> buttons, bool turnOn)
        {
            foreach (var button in buttons)
            {
                button.interactable = turnOn;
                button.gameObject.SetActive(turnOn);
                if (turnOn)
                {
                    button.PopOpen();
                }
                else
                {
                    button.transform.localScale = Vector3.zero;
                }
            }
        }

        private void ToggleDarkOverlays(bool turnOn)
        {
            foreach (var darkOverlay in _darkOverlays)
            {
                // The DOTween fade runs for 0.35 s. Overlays are set to alpha 0 in Initialize, so
                // the first show fades in.
                darkOverlay.DOFade(turnOn ? 1 : 0, .35f);
            }
        }

        // Callback after user has gone through the timeline & then clicks finish
        // Animate out the replay and finish buttons
        private void OnFinishButtonTapped()
        {
            ToggleButtons(_finishButtons, false);
            ToggleButtons(_replayButtons, false);
            ToggleDarkOverlays(false);
            // Returns false to the pending wait so the timeline runs on past the last pause to its
            // complete signal.
            _shouldReplayTeachingMoment = false;
            _waitingForButtonPress = false;
        }

        // ONLY call when playable director has been evaluated & reached end of timeline
        private void OnTimelineComplete()
        {
            _timelineIsComplete = true;
        }

        private void SetupProgressIndicators()
        {
            var numberOfPausePoints = GetPausePointSignalEmitters().Count;
            foreach (var progressIndicator in _progressIndicators)
            {
                // Make out of hand so that tweens can start at the end of progress indicator if needed
                progressIndicator.sizeDelta = new Vector2(1000, progressIndicator.sizeDelta.y);

                var pages = progressIndicator.GetComponentsInChildren<RectTransform>(true)
                    .Where(x => x.name.Contains(_progressIndicatorContainerName))
                    .ToList();

                // Clones the first page until one exists per pause point, or hides the extras.
                // This needs at least one page child when clones are required.
                if (numberOfPausePoints > pages.Count)
                {
                    for (var i = pages.Count; i < numberOfPausePoints; i++)
                    {
                        var page = Instantiate(pages[0]);
                        page.SetParent(pages[0].parent);
                        page.localScale = Vector3.one;
                    }
                }
                else
                {
                    for (var i = 0; i < pages.Count; i++)
                    {
                        pages[i].gameObject.SetActive(i < numberOfPausePoints);
                    }
                }
            }
        }

        private void IncreaseProgressIndicators()
        {
            // If there is only one step, there is no reason to keep the progress bar at the bottom as it's implied 
            // we are at the last step 
            if (_maxSteps <= 1)
            {
                foreach (var progressIndicator in _progressIndicators)
                {
                    progressIndicator.gameObject.SetActive(false);
                }
            }

            // Steps are counted from 1, so only the fill at index _currentStep - 1 is shown.
            // Example: step 2 shows fill 1.
            _currentStep++;
            foreach (var progressIndicator in _progressIndicators)
            {
                var determinants = progressIndicator
                    .GetComponentsInChildren<Image>(true)
                    .Where(x => x.name == _progressIndicatorFilledName)
                    .ToList();

                // Turn on only the determinant of the most recent step
                for (var i = 0; i < determinants.Count; i++)
                {
                    determinants[i].gameObject.SetActive(i == _currentStep - 1);
                }
            }
        }

        // Api to pause the timeline in from 3rd party tool
        // e.g. pause the timeline when soundtrack has finished before continuing to the next slide
        public void Pause()
        {
            _playableDirector.Pause();
        }

        // Api to pause the timeline in from 3rd party tool
        // e.g. resume the timeline when the soundtrack has FROM a pause point
        public void Resume()
        {
            _playableDirector.Resume();
        }

        // Api to cancel all async task from other scripts
        // e.g. NextButton pressed while on the padlock, we need to make sure that the audio and timeline
        //      stop before the next slide is revealed
        public void Cancel()
        {
            // Setting the flag ends the RunTeachingMoment wait loop before the director stops.
            _timelineIsComplete = true;
            _playableDirector.Stop();
            gameObject.SetActive(false);
        }

        public virtual List<T> GetReferencedComponents<T>(string key, PlayableAsset playableAsset) where T : Component
        {
            var referencedComponents = new List<T>();
            var references = _webFormLinkerReferences.GetLinkerReferences(key);
            if (references != null)
            {
                // Copy ReferencedComponent fields for future opening of web form
                foreach (var referencedComponent in references.References)
                {
                    // Components that are not of type T are added as null entries.
                    referencedComponents.Add(referencedComponent as T);
                }
            }

            return referencedComponents;
        }


        public void RemoveReferencedComponent(string key)
        {
            _webFormLinkerReferences.RemoveLinkerReferences(key);
        }
    }

    // Blocks in the web form that need to be synced later 
    // upon opening the web form
    [Serializable]
    public class WebFormLinkerReferences
    {
        public string Key;
        public int Hash;
        public List<Component> References = new List<Component>();

        public WebFormLinkerReferences(string key, int hash)
        {
            Key = key;
            Hash = hash;
        }
    }

    public static class Extensions
    {
        public static WebFormLinkerReferences GetLinkerReferences(this List<WebFormLinkerReferences> list, int hash)
        {
            foreach (var l in list)
            {
                if (l.Hash == hash)
                {
                    return l;
                }
            }

            return null;
        }

        public static WebFormLinkerReferences GetLinkerReferences(this List<WebFormLinkerReferences> list, string key)
        {
            foreach (var l in list)
            {
                if (l.Key == key)
                {
                    return l;
                }
            }

            return null;
        }

        // Destroy all meta objects referenced by an input field
        // Don't call destroy on the meta object, otherwise none will be linked to the corresponding web form object
        // Then remove from list
        public static void RemoveLinkerReferences(this List<WebFormLinkerReferences> list, string key)
        {
            // Iterates backward so RemoveAt does not skip the entry that follows a removed one.
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].Key == key)
                {
                    foreach (var r in list[i].References)
                    {
                        // DestroyImmediate removes each referenced GameObject at once, even when
                        // the game is not playing.
                        UnityEngine.Object.DestroyImmediate(r.gameObject);
                    }

                    list.RemoveAt(i);
                }
            }
        }
    }
}
