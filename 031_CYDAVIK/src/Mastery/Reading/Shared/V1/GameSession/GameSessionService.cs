/*
 * Runs a reading game's session from setup to teardown. Initialize stores the game, turns off
 * multi-touch and initializes the analytics, activity and coroutine services. StartGame gets the
 * start response, either from configuration data in the Zenject StateContainer or from the
 * activity service, and caches its force-play flag. EndGame shows the loading screen and waits two
 * seconds. It then calls Quit to restore multi-touch and dispose the per-game services, and
 * finally destroys the app context, raises the end or cancel event and unloads the activity. Quit
 * restores the multi-touch state that Initialize cached.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.ActivityFramework;
using CYDAVIK.ActivityRemoteLoader.Loader;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.App;
using CYDAVIK.Mastery.Reading.Features;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.TransitionServices;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.Shared.V1.GameSession
{
    public class GameSessionService : IGameSessionService
    {
        private const string _gameNotFoundExceptionMessage = "Game is null. Cannot start session. Exiting.";
        /// <summary>
        /// Seconds EndGame waits, with the loading screen shown, before it quits and tears down.
        /// </summary>
        private const float _timeToHideQuitModal = 2f;

        [Inject] private ILogService _logService;
        [Inject] private IReadingTransitionService _transitionService = default;
        [Inject] private IUpdateService                    _updateService            = default;
        [Inject] private IContentFactory                   _contentFactory           = default;
        [Inject] private IGameAudioService                 _gameAudioService         = default;
        [Inject] private ILearningAnalyticsService         _learningAnalyticsService = default;
        [Inject] private IGameActivityService              _gameActivityService      = default;
        [Inject] private IInactivityService                _inactivityService        = default;
        [Inject] private IGameCoroutineService             _gameCoroutineService     = default;
        [Inject] private ICoroutineService                 _metaCoroutineService     = default;
        [Inject] private IFeatureInvocationFacade          _featureInvocationFacade  = default;
        [Inject] protected ILoadingScreenService           _loadingScreenService     = default;
        [Inject] private IReadingActivityService           _activityService          = default;
        [Inject] private IWaitPromiseService               _waitPromiseService       = default;
        [Inject] private IHelpingHandService               _helpingHandService       = default;

        [Inject]
        private IJsonService JsonService { get; set; }

        /// <summary>
        /// Multi-touch setting captured at Initialize; Quit puts it back.
        /// </summary>
        private bool                        _cachedMultiTouchState;
        private IGame                       _game;
        private ReadingActivityStartResponse _startActivityResponse;
        /// <summary>
        /// Force-play flag from the start response; it decides whether a completed game raises the
        /// end event, and it is checked against the end response.
        /// </summary>
        private bool                        _startActivityShouldForcePlayNextCID;

        /// <summary>
        /// Static and possibly null: every use here goes through ?., so a null container skips the
        /// loading-screen, state and event lookups.
        /// </summary>
        public static Zenject.DiContainer ZenjectContainer;

        public virtual IPromise Initialize(IGame game, string gameName)
        {
            // A null game fails here; a later call with a new game replaces the one held,
            // so one instance can serve more than one session.
            if (game == null)
            {
                _logService.Fatal(_gameNotFoundExceptionMessage);
                _activityService.ReportError(ErrorSeverity.ERROR, _gameNotFoundExceptionMessage);
                return Promise.Failed(new Exception(_gameNotFoundExceptionMessage));
            }

            _game                        = game;
            // The current setting is cached before it is turned off, so Quit can restore it;
            // calling Initialize twice without Quit in between caches the value that is already
            // turned off.
            _cachedMultiTouchState       = Input.multiTouchEnabled;
            Input.multiTouchEnabled      = false;
            _learningAnalyticsService.Initialize(game, gameName);
            _gameActivityService.Initialize(game);
            _gameCoroutineService.Initialize(game);
            return Promise.Resolved();
        }

        public virtual IPromise<ReadingActivityStartResponse<T>> StartGame<T>(ActivityType activityType = ActivityType.Game) where T : IGameDataPayload
        {
            // The loading screen is dismissed before the start response is fetched.
            var loadingScreenManager = ZenjectContainer?.Resolve<LoadingScreenActions>();
            loadingScreenManager?.DismissLoadingScreen();

            var stateContainer = ZenjectContainer?.Resolve<StateContainer>();
            // When the state container holds non-empty configuration data, that JSON is used as
            // the start response and the activity service is not called.
            if (stateContainer?.Configuration != null && !string.IsNullOrEmpty(stateContainer.Configuration.Data))
            {
                var activityStartedPromise = new Promise<ReadingActivityStartResponse<T>>();
                var payload = JsonService.Deserialize<ReadingActivityStartResponse<T>>(stateContainer.Configuration.Data);

                // CacheStartActivityResponse returns an already resolved promise, so
                // activityStartedPromise resolves with the same payload right after caching.
                CacheStartActivityResponse(payload)
                    .Then(() => { activityStartedPromise.Resolve(payload); });

                return activityStartedPromise;
            }

            // Chain hands the service's response to CacheStartActivityResponse, whose resolved
            // promise carries that same response on to the caller.
            return _gameActivityService.Start<T>()
                .Chain(CacheStartActivityResponse);
        }

        /// <summary>
        /// Stores the response and its ShouldForcePlay flag for the end path, and returns the
        /// response unchanged in a resolved promise.
        /// </summary>
        private IPromise<ReadingActivityStartResponse<T>> CacheStartActivityResponse<T>(ReadingActivityStartResponse<T> startActivityResponse) where T : IGameDataPayload
        {
            _startActivityResponse               = startActivityResponse;
            _startActivityShouldForcePlayNextCID = startActivityResponse.GameData.ShouldForcePlay;
            return Promise<ReadingActivityStartResponse<T>>.Resolved(startActivityResponse);
        }

        public virtual void EndGame<T>(GameEndedEventArgs gameEndedEventArgs, AdaptiveScoringDataPayload<T> adaptiveScoringDataPayload, int? finalScore,
            bool isPretest = false)
        {
            var gameId = "";
            if (isPretest)
            {
                gameId = _game.GameInfo.GameActivityId.ToString();
            }

            var loadingScreenManager = ZenjectContainer?.Resolve<LoadingScreenActions>();
            loadingScreenManager?.ShowLoadingScreen();

            // Order: wait with the loading screen up, then Quit to restore input and dispose
            // services, then the end behaviour, which destroys the app context and unloads the
            // activity.
            WaitForSeconds(_timeToHideQuitModal)
                .Then(Quit)
                .Then(() => { LegacyPortTriggerEndBehaviour(gameEndedEventArgs); });
        }

        /// <summary>
        /// Resolves the returned promise after the given number of seconds; it runs on the meta
        /// coroutine service, which Quit does not dispose.
        /// </summary>
        public IPromise WaitForSeconds(float seconds)
        {
            var promise = new Promise();
            _metaCoroutineService.RunCoroutine(WaitForSecondsCoroutine(seconds, promise));
            return promise;
        }

        private IEnumerator<float> WaitForSecondsCoroutine(float seconds, IPromise promise)
        {
            yield return _metaCoroutineService.WaitForSeconds(seconds);
            promise.Resolve();
        }

        /// <summary>
        /// Because this is async void, the caller's promise chain does not wait for the unload, and
        /// any exception thrown here is not passed back through a promise.
        /// </summary>
        private async void LegacyPortTriggerEndBehaviour(GameEndedEventArgs gameEndedEventArgs)
        {
            // The app context's GameObject is destroyed before the events are raised and the
            // activity is unloaded.
            Object.Destroy(Context.GetContext<ReadingAppContext>().gameObject);

            if (gameEndedEventArgs.EndType == GameEndType.COMPLETE)
            {
                // A completed game raises the end event only when the start response did not ask
                // to force-play the next activity; every other end type raises the cancel event.
                if (!_startActivityShouldForcePlayNextCID)
                {
                    ZenjectContainer?.Resolve<ActivityEvents>()?.ActivityEndEvent.RaiseEvent();

                }
            }
            else
            {
                ZenjectContainer?.Resolve<ActivityEvents>()?.ActivityCancelEvent.RaiseEvent();
            }

            var remoteLoaderService = ZenjectContainer?.Resolve<IActivityRemoteLoaderService>();
            if (remoteLoaderService != null)
            {
                // Waits for the remote loader to unload and end the activity before the loading
                // screen service is destroyed; when no loader is registered, the service is
                // destroyed at once.
                await remoteLoaderService.UnloadAndEndActivity();
            }

            _loadingScreenService.Destroy();
        }

        /// <summary>
        /// Quits, tells the transition service that the game end has begun, then ends a completed
        /// game or cancels any other through the activity service. For a pretest, the returned
        /// promise resolves once that call succeeds or fails; otherwise an already resolved promise
        /// is returned.
        /// </summary>
        private IPromise QuitAndBeginGameEnd<T>(GameEndedEventArgs gameEndedEventArgs, AdaptiveScoringDataPayload<T> adaptiveScoringDataPayload, bool isPretest)
        {
            IPromise promise = new Promise();

            Quit();
            _transitionService.GameEndBegin(gameEndedEventArgs, _startActivityShouldForcePlayNextCID);

            if (gameEndedEventArgs.EndType == GameEndType.COMPLETE)
            {
                _gameActivityService.End(adaptiveScoringDataPayload)
                    .Chain(endResponse =>
                    {
                        promise.Resolve();
                        return OnEndActivityResponseSuccess(endResponse, gameEndedEventArgs.EndType);
                    })
                    .Catch(exception =>
                    {
                        promise.Resolve();
                        OnEndActivityResponseFail(exception);
                    });
            }
            else
            {
                _gameActivityService.Cancel(adaptiveScoringDataPayload)
                    .Chain(endResponse =>
                    {
                        promise.Resolve();
                        return OnEndActivityResponseSuccess(endResponse, gameEndedEventArgs.EndType);
                    })
                    .Catch(exception =>
                    {
                        promise.Resolve();
                        OnEndActivityResponseFail(exception);
                    });
            }

            return isPretest ? promise : Promise.Resolved();
        }

        private void OnEndActivityResponseFail(Exception exception)
        {
            Debug.LogError("Failed EndActivityResponse: " + exception.Message);
            // On failure the transition still completes, with the start response alone.
            _transitionService.GameEndComplete(_startActivityResponse);
        }

        private IPromise<ReadingActivityEndResponse> OnEndActivityResponseSuccess(ReadingActivityEndResponse endActivityResponse, GameEndType gameEndType)
        {
            var forcedPlayActivityInfo = endActivityResponse.ForcedPlayActivityInfo;
            // A recommendation counts as present only when ForcedPlayActivityInfo is non-null and
            // has at least one entry.
            var endActivityRecommendationExists = forcedPlayActivityInfo != null && forcedPlayActivityInfo.Count > 0;

            // For a completed game, a start flag of true with no end recommendation, or the
            // reverse, is logged as a mismatch; the transition still completes afterwards.
            if (gameEndType == GameEndType.COMPLETE &&
                _startActivityShouldForcePlayNextCID != endActivityRecommendationExists)
            {
                Debug.LogError(
                    "Start and End Activity \"forced_play\" data does not match.  \n Be sure to add \"forced_play\" to the \"start_activity_keys\" for this CID's file cache on the MasteringReadingServiceLayer.");
            }

            _transitionService.GameEndComplete(_startActivityResponse, endActivityResponse);

            // Wraps the end response in a resolved promise so the Chain in QuitAndBeginGameEnd can
            // pass it along.
            var promise = new Promise<ReadingActivityEndResponse>();
            promise.Resolve(endActivityResponse);
            return promise;
        }

        /// <summary>
        /// Restores the cached multi-touch state, disposes the audio, inactivity, game coroutine,
        /// helping hand and update services, and unloads the cached content assets.
        /// </summary>
        private void Quit()
        {
            Input.multiTouchEnabled = _cachedMultiTouchState;
            _gameAudioService.Dispose();
            _inactivityService.Dispose();
            _gameCoroutineService.Dispose();
            _contentFactory.UnloadCachedAssets();
            _helpingHandService.Dispose();
            _updateService.Dispose();
        }
    }
}
