/*
 * Plays spoken hints when the player is idle. The constructor registers three prompts, at 10, 20
 * and 30 seconds, on the shared inactivity service, and all of them call InactivityCallback. The
 * callback builds a voice line name from the current state and, for some states, the stored letter
 * or phoneme. SetState records the state and restarts the idle timer, or cancels it for None;
 * CancelTimer also stops any prompt audio this service started.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal class SoundSliderInactivityService : ISoundSliderInactivityService
    {
        [Inject]
        private ISoundSliderAudioManager _audioManager;

        [Inject]
        private IInactivityService _inactivityService;

        [Inject]
        private ISoundSliderLearningAnalyticsReporter _analyticsSerivce;

        private InactivityState _currentState;
        private string _currentAudioName = string.Empty;
        private string _letterOrPhoneme;

        public int InactivityLevel => _inactivityService.InactivityLevel;

        private bool _couldAudioBePlaying;

        public SoundSliderInactivityService(IInactivityService inactivityService)
        {
            _inactivityService = inactivityService;
            _inactivityService.AddPrompt(10f, false, InactivityCallback);
            _inactivityService.AddPrompt(20f, false, InactivityCallback);
            _inactivityService.AddPrompt(30f, true, InactivityCallback);
        }

        /// <summary>
        /// A state with no case leaves _currentAudioName at its previous value. The analytics
        /// report is sent on every prompt, even when that name is empty.
        /// </summary>
        IPromise InactivityCallback()
        {
            switch (_currentState)
            {
                case InactivityState.TapToFindOutWhatAnimalEndsWithTheSoundX:
                    _currentAudioName =
                        $"vo_narr1_tap_to_find_out_what_animal_begins_with_the_sound_{_letterOrPhoneme}";
                    break;
                case InactivityState.TapToHearThisSound:
                    _currentAudioName =
                        "vo_narr1_tap_to_hear_this_sound";
                    break;
                case InactivityState.DragTheSoundToThisLane:
                    _currentAudioName =
                        "vo_narr1_drag_the_sound_to_this_lane";
                    break;
                case InactivityState.DragTheSoundToTheLaneWithTheMatchingLetter:
                    _currentAudioName =
                        "vo_narr1_drag_the_sound_to_the_lane_with_the_matching_letter";
                    break;
                case InactivityState.DragTheSoundToTheLaneWithTheMatchingLetters:
                    _currentAudioName =
                        "vo_narr1_drag_the_sound_to_the_lane_with_the_matching_letters";
                    break;

                case InactivityState.FindTheLetterThatMatchesTheSoundX:
                    _currentAudioName =
                        $"vo_narr1_find_the_letter_that_matches_the_sound_{_letterOrPhoneme}";
                    break;
                case InactivityState.FindTheLettersThatMatchTheSoundX:
                    _currentAudioName =
                        $"vo_narr1_find_the_letters_that_match_the_sound_{_letterOrPhoneme}";
                    break;
            }
            _analyticsSerivce.InactivityPrompt(_currentAudioName,_inactivityService.InactivityTimer);
            if (!string.IsNullOrEmpty(_currentAudioName))
            {
                // Marks that a prompt may be sounding, so CancelTimer knows to stop it.
                _couldAudioBePlaying = true;
                return _audioManager.Play(_currentAudioName);
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// None cancels the timer and stops prompt audio; any other state restarts the idle
        /// countdown from zero.
        /// </summary>
        public void SetState(InactivityState state)
        {
            _currentState = state;
            if (state == InactivityState.None)
            {
                CancelTimer();
                return;
            }

            _inactivityService.RestartTimer();
        }

        /// <summary>
        /// The letter or phoneme is stored before the state changes, so the next prompt builds
        /// names such as ..._the_sound_ followed by that value.
        /// </summary>
        public void SetState(InactivityState state, string letterOrPhoneme)
        {
            _letterOrPhoneme = letterOrPhoneme;
            SetState(state);
        }

        /// <summary>
        /// The state is saved first because CancelTimer resets it to None; setting it again
        /// restarts the timer and stops any prompt audio that was playing.
        /// </summary>
        public void RestartTimer()
        {
            var tempState = _currentState;
            CancelTimer();
            SetState(tempState);
        }

        public void CancelTimer()
        {
            _currentState = InactivityState.None;
            _inactivityService.CancelTimer();
            // Audio is stopped only if a prompt started it since the last stop; the name and flag
            // are then cleared so a later cancel does not stop it again.
            if (!string.IsNullOrEmpty(_currentAudioName) && _couldAudioBePlaying)
            {
                _audioManager.Stop(_currentAudioName);
                _currentAudioName = string.Empty;
                _couldAudioBePlaying = false;
            }
        }
    }
}
