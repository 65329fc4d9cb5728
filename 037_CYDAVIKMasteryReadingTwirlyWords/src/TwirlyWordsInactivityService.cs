/*
 * Plays rising narrator reminders when the player goes idle. The constructor registers three
 * prompts on the inactivity service, and each one calls InactivityCallback. Gameplay calls
 * SetState, optionally with a word, to choose which audio key a prompt formats and plays, and
 * every prompt is logged to learning analytics. Setting state None, or calling CancelTimer, stops
 * the timer and any prompt audio this service started. SetAudioData must be called before a prompt
 * fires, because the callback reads its keys.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using UnityEngine;
using CYDAVIK.Mastery.Reading.TwirlyWords.Audio;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    internal class TwirlyWordsInactivityService : ITwirlyWordsInactivityService
    {
        [Inject] private IGameAudioService _audioManager;
        [Inject] private IInactivityService _inactivityService;
        [Inject] private ILearningAnalyticsService _learningAnalyticsService;

        private GameAudioData _gameAudioData;
        private InactivityState _currentState;
        private string _currentAudioName = string.Empty;
        private string _currentWord;
        /// <summary>
        /// Set when a prompt starts audio, so that CancelTimer stops only audio this service played
        /// and then clears it.
        /// </summary>
        private bool _couldAudioBePlaying = false;

        public int InactivityLevel => _inactivityService.InactivityLevel;

        public TwirlyWordsInactivityService(IInactivityService inactivityService)
        {
            _inactivityService = inactivityService;

            // The prompts fire at 10, 20 and 30 seconds. The third passes true where the first two
            // pass false.
            _inactivityService.AddPrompt(10.0f, false, InactivityCallback);
            _inactivityService.AddPrompt(20.0f, false, InactivityCallback);
            _inactivityService.AddPrompt(30.0f, true, InactivityCallback);
        }

        public void SetAudioData(GameAudioData gameAudioData)
        {
            _gameAudioData = gameAudioData;
        }

        /// <summary>
        /// States whose names end in Format insert _currentWord through string.Format, so a key
        /// "drag_{0}" with the word "cat" becomes "drag_cat". For None or any state not listed,
        /// _currentAudioName keeps its previous value.
        /// </summary>
        private IPromise InactivityCallback()
        {
            switch (_currentState)
            {
                case InactivityState.NarrBawDragTheTileToMakeTheWordFormat:
                    _currentAudioName = string.Format(_gameAudioData.NarratorVOBAWKeys.NarrBawDragTheTileToMakeTheWordFormat, _currentWord);
                    break;
                case InactivityState.NarrBawDragTheTilesToMakeTheWordFormat:
                    _currentAudioName = string.Format(_gameAudioData.NarratorVOBAWKeys.NarrBawDragTheTilesToMakeTheWordFormat, _currentWord);
                    break;
                case InactivityState.NarrBawThatsRightNowTapHere:
                    _currentAudioName = _gameAudioData.NarratorVOBAWKeys.NarrBawThatsRightNowTapHere;
                    break;
                case InactivityState.NarrBawGreatNowTapHereForTheNextWord:
                    _currentAudioName = _gameAudioData.NarratorVOBAWKeys.NarrBawGreatNowTapHereForTheNextWord;
                    break;
                case InactivityState.NarrItwTapTheButtonWhenYouSeeTheWordFormat:
                    _currentAudioName = string.Format(_gameAudioData.NarratorVOITWKeys.NarrItwTapTheButtonWhenYouSeeTheWordFormat, _currentWord);
                    break;
                case InactivityState.NarrBawWafbDragToTheCarouselFormat1:
                    _currentAudioName = string.Format(_gameAudioData.NarratorVOWAFBKeys.NarrBawWafbDragToTheCarouselFormat1, _currentWord);
                    break;
                case InactivityState.NarrBawDragHereFormat:
                    _currentAudioName = string.Format(_gameAudioData.NarratorVOBAWKeys.NarrBawDragHereFormat, _currentWord);
                    break;
            }

            // The prompt is logged as "IP_" plus the state name, with the current timer value,
            // even when no audio plays.
            _learningAnalyticsService.LogInactivityPrompt("IP_" + _currentState.ToString(), _inactivityService.InactivityTimer);

            if (!string.IsNullOrEmpty(_currentAudioName))
            {
                _couldAudioBePlaying = true;
                return _audioManager.Play(_currentAudioName);
            }

            return Promise.Resolved();
        }

        // ITwirlyWordsInactivityService interface implementation
        public void SetState(InactivityState state)
        {
            // None is sent to CancelTimer, which resets the state and stops prompt audio. Any
            // other state restarts the timer, so the prompts count again from zero.
            _currentState = state;

            if (state == InactivityState.None)
            {
                this.CancelTimer();
                return;
            }

            _inactivityService.RestartTimer();
        }

        public void PauseTimer()
        {
            // Passing true pauses the timer and ResumeTimer passes false. The current state and
            // prompts stay unchanged.
            _inactivityService.PauseTimer(true);
        }

        public void ResumeTimer()
        {
            _inactivityService.PauseTimer(false);
        }

        public void SetState(InactivityState state, string letterOrPhoneme)
        {
            // The word is stored before the state is set, so every later prompt for this state
            // formats its key with it.
            _currentWord = letterOrPhoneme;
            this.SetState(state);
        }

        public void RestartTimer()
        {
            // The state is saved first because CancelTimer resets _currentState to None.
            // Re-applying it restarts the timer from zero and stops any prompt audio that is
            // playing.
            var prevState = _currentState;
            this.CancelTimer();
            this.SetState(prevState);
        }

        public void CancelTimer()
        {
            _currentState = InactivityState.None;
            _inactivityService.CancelTimer();
            // Audio is stopped only when this service has a key and flagged it as possibly
            // playing, and both are then cleared.
            if (string.IsNullOrEmpty(_currentAudioName) == false && _couldAudioBePlaying == true)
            {
                _audioManager.Stop(_currentAudioName, true);
                _currentAudioName = string.Empty;
                _couldAudioBePlaying = false;
            }
        }
    }
}
