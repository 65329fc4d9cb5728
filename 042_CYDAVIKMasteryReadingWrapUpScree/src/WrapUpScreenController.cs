/*
 * Runs the wrap-up screen. Start stops all sounds, gets the star data from WrapUpScreenService and
 * plays the timeline for that star count, then dismisses the loading screen. If the data cannot be
 * fetched or comes back null, it raises the end event and returns without dismissing the loading
 * screen. Every step uses the injected services, so injection has to be done before Start runs.
 */
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.AudioService;
using CYDAVIK.MasteryReadingWrapUpScreen.Data;
using CYDAVIK.MasteryReadingWrapUpScreen.Events;
using UnityEngine;
using UnityEngine.Playables;
using Zenject;

namespace CYDAVIK.MasteryReadingWrapUpScreen
{
    public class WrapUpScreenController : MonoBehaviour
    {
        [SerializeField] private PlayableDirector _1StarTimeline;
        [SerializeField] private PlayableDirector _2StarTimeline;
        [SerializeField] private PlayableDirector _3StarTimeline;

        private LoadingScreenActions _loadingScreenActions;
        private AudioService.AudioService _audioService;
        private WrapUpScreenEvents _wrapUpScreenEvents;
        private WrapUpScreenService _wrapUpScreenService;

        private WrapUpScreenData _wrapUpScreenData;

        [Inject]
        private void InjectDependencies(LoadingScreenActions loadingScreenActions,
            AudioService.AudioService audioService,
            WrapUpScreenEvents wrapUpScreenEvents,
            WrapUpScreenService wrapUpScreenService)
        {
            _loadingScreenActions = loadingScreenActions;
            _audioService = audioService;
            _wrapUpScreenEvents = wrapUpScreenEvents;
            _wrapUpScreenService = wrapUpScreenService;
        }

        /// <summary>
        /// Being async void, Start returns to its caller at the await, and nothing waits for the
        /// dismissal to finish.
        /// </summary>
        private async void Start()
        {
            _audioService.StopAllSounds();
            _audioService.TransitionToSnapshot(Snapshots.WrapUpScreenBackground);

            try
            {
                _wrapUpScreenData = _wrapUpScreenService.GetWrapUpScreenData();
            }
            catch (WrapUpScreenService.GetWrapUpScreenDataException)
            {
                Debug.LogError("Failed to get wrap-up data; short circuiting back to the hub", this);
                EndWrapUpScreen();
                return;
            }

            // Deserializing the JSON literal null gives a null object without throwing, so this
            // check is needed as well as the catch.
            if (_wrapUpScreenData == null)
            {
                Debug.LogError("Failed to get wrap-up data; short circuiting back to the hub", this);
                EndWrapUpScreen();
                return;
            }

            // The timeline starts before the loading screen is dismissed, so it is already playing
            // when the screen is shown.
            PlayStarTimeline();
            await _loadingScreenActions.DismissLoadingScreen(false);
        }

        private void PlayStarTimeline()
        {
            // Only 1, 2 or 3 play a timeline; 0, a negative count or one above 3 (for example
            // stars_earned 4) plays nothing, and the loading screen is still dismissed.
            switch (_wrapUpScreenData.Stars)
            {
                case 1:
                    _1StarTimeline.Play();
                    break;
                case 2:
                    _2StarTimeline.Play();
                    break;
                case 3:
                    _3StarTimeline.Play();
                    break;
            }
        }

        /// <summary>
        /// This only raises the end event; whatever listens to it decides what happens next.
        /// </summary>
        public void EndWrapUpScreen()
        {
            _wrapUpScreenEvents?.WrapUpScreenEndEvent.RaiseEvent();
        }
    }
}
