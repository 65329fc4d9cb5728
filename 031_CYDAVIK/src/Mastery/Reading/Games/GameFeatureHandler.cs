/*
 * Runs one game activity from request to teardown as a chain of promise steps: show the loading
 * screen, wait for any earlier game to finish ending, fetch the game packet text from the CDN,
 * switch to the requested scene, build the game from the packet and load its first scene, then
 * subscribe to end-of-game events. The steps share state through fields: _cancelButtonPressed and
 * _didError make later steps return resolved promises without doing work, and _attempts counts
 * tries for both the packet fetch and the game scene load. When a game ends, the transition
 * service's events either dispose the game, or dispose it and load the forced next activity.
 * Unrecoverable failures set the error flag and show an error popup.
 */
namespace CYDAVIK.Mastery.Reading.Games
{
    using System;
    using System.Collections.Generic;
    using CYDAVIK.CDNServices.V1.Interfaces;
    using CYDAVIK.CoroutineServices.V1.Interfaces;
    using CYDAVIK.FeatureServices.V1.Core;
    using CYDAVIK.FeatureServices.V1.Events;
    using CYDAVIK.FeatureServices.V1.Interfaces;
    using CYDAVIK.GameSdk.V1.Events;
    using CYDAVIK.GameSdk.V1.Interfaces;
    using CYDAVIK.KrakenIoc.Core.V1;
    using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
    using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
    using CYDAVIK.Mastery.Reading.ActivityErrorScreen;
    using CYDAVIK.Mastery.Reading.Features;
    using CYDAVIK.Mastery.Reading.LoadingScreen;
    using CYDAVIK.Mastery.Reading.Manifests;
    using CYDAVIK.Mastery.Reading.SceneServices;
    using CYDAVIK.Mastery.Reading.TransitionServices;
    using CYDAVIK.Mastery.Reading.Utilities;
    using Activities;
    using ApiServices;

    using CYDAVIK.Promises.V1.Core;
    using CYDAVIK.Promises.V1.Interfaces;

    using UnityEngine;

    using Debug = UnityEngine.Debug;

    /// <summary>
    /// Handles the loading and lifecycle of game prefabs
    /// </summary>
    public class GameFeatureHandler : FeatureHandler<GameFeatureRequest>
    {
        /// <summary>
        /// Joined with the end type's name to build the exception message for end types that the
        /// switch in OnGameEndBegin does not list.
        /// </summary>
        private const string _unhandledQuitTypeExceptionPrefix = "Unhandled GameQuitType: ";

        /// <summary>
        /// Passed to Inherit on the game SDK settings' container in OnGameSceneOpened, before the
        /// game is created.
        /// </summary>
        [Inject] private IContainer _container;

        [Inject] private IManifestPathResolver _manifestPathResolver;

        [Inject] private ISceneService _sceneService;

        [Inject] private ICDNService _cdnService;

        [Inject] private ICDNRequestFactory _cdnRequestFactory;

        [Inject] private IGameVersionService _gameVersionService;

        [Inject] private IGameSdkSettings _gameSdkSettings;

        [Inject] private IGameFactory _gameFactory;

        /// <summary>
        /// Its HasGameFinishedEnding flag gates WaitUntilPreviousGameDoneEnding, and its
        /// OnGameEndBegin and OnGameEndComplete events drive what happens after a game ends.
        /// </summary>
        [Inject] private IReadingTransitionService _gameTransitionService;

        [Inject] private ILogService _logService;
        
        [Inject] private IFeatureInvocationFacade _featureInvocationFacade;

        [Inject] private ILoadingScreenService _loadingScreenService;

        [Inject] private IActivityErrorScreenService _activityErrorScreenService;

        [Inject] private IContentFactory _contentFactory;

        [Inject] private ICoroutineService _coroutineServices;

        [Inject] private IReadingActivityService _activityService;

        /// <summary>
        /// Supplies MaxAttempts, Enabled and TimeOutDuration, which govern both the packet-fetch
        /// and the scene-load retry loops.
        /// </summary>
        [Inject] private IApiRetryRequestHelper _apiRetryHelper;

        /// <summary>
        /// Raw packet text. It is set only by OnGamePacketLoaded, and DoOpenGameScene treats a null
        /// or empty value as a failure.
        /// </summary>
        private string _gamePacket = "";

        /// <summary>
        /// Built anew from the packet on each scene-load attempt; DestroyGame tears it down.
        /// </summary>
        private IGame _game;

        private ISceneInfo _sceneInfo;

        private string _gameCid;

        /// <summary>
        /// Saved by OnGameEndComplete so that LoadNextCID can read ForcedCid; OnGameReady clears
        /// it.
        /// </summary>
        private ReadingGameEndEventArgs _readingGameEndArgs;

        private IPromise _loadingScreenPromise;

        /// <summary>
        /// When true, the remaining steps skip their work, and the failure handlers resolve their
        /// promise instead of failing it.
        /// </summary>
        private bool _cancelButtonPressed;

        /// <summary>
        /// Set by every final failure handler and by OnUnrecoverableException; the later steps in
        /// the Handle sequence check it and return a resolved promise.
        /// </summary>
        private bool _didError;

        /// <summary>
        /// One counter serves both retry loops. LoadGamePayload and OnGameSceneOpened reset it to
        /// 0, and each DoLoadGamePayload or DoOpenGameScene call adds 1.
        /// </summary>
        private int _attempts;
        
        /// <summary>
        /// Handed unchanged to the loading screen's ShowScreen.
        /// </summary>
        private string _pretestSingleColorCIDOrEmpty = "";

        public override event FeatureCompleted FeatureCompletedHandler;

        public GameFeatureHandler()
        {
            // Starts with an empty handler, so the event delegate is not null before any
            // subscriber is added.
            FeatureCompletedHandler = (handler, args) =>
            {
            };
        }

        public override IPromise Handle(GameFeatureRequest featureRequest)
        {
            _gameCid = featureRequest.ActivityId;
            _sceneInfo = new SceneInfo(featureRequest.SceneName, true);

            // Set before LoadGamePayload builds its CDN request, so the {gameVersion} variable
            // holds this activity's asset version when the packet is fetched.
            _cdnService.SetVariable("{gameVersion}", _gameVersionService.GetGameAssetsVersion(_gameCid, null));

            _pretestSingleColorCIDOrEmpty = featureRequest.PretestSingleColorCIDOrEmpty;

            _logService.Info("Starting activity " + _gameCid);

            // Reset on each request so that a cancel or error left over from an earlier activity
            // does not make this run's steps skip.
            _cancelButtonPressed = false;
            _didError = false;


            _loadingScreenPromise = new Promise();
            // The listed steps run in order. The Catch sends a failed step's exception to
            // OnUnrecoverableException.
            _loadingScreenPromise.Sequence(
                        ShowLoadingScreen,
                        WaitUntilPreviousGameDoneEnding,
                        LoadGamePayload,
                        OnParsePayload,
                        OnGameSceneOpened,
                        OnGameReady,
                        CheckForCIDTool)
                    .Catch(OnUnrecoverableException);

            return _loadingScreenPromise;
        }

        private IPromise ShowLoadingScreen()
        {
            var loadingScreenPromise = new Promise();
            var promise = _loadingScreenService.ShowScreen(true, null, _pretestSingleColorCIDOrEmpty);
            // Starts the bar at step 1 of 7. On a full run, later steps call AdvanceProgressBar
            // five more times.
            _loadingScreenService.SetProgressBar(1, 7);

            return promise;
        }

        private IPromise WaitUntilPreviousGameDoneEnding()
        {
            _loadingScreenService.AdvanceProgressBar();

            // If the previous game's end transition is still running, this step waits for its
            // OnGameEndComplete event before the packet fetch starts.
            if (!_gameTransitionService.HasGameFinishedEnding) {
                var waitUntilEndedPreviousGame = new Promise();
                _gameTransitionService.OnGameEndComplete += (a, b) => { waitUntilEndedPreviousGame.Resolve(); };
                return waitUntilEndedPreviousGame;
            }

            return Promise.Resolved();
        }
        
        private IPromise LoadGamePayload()
        {
            // Resolving instead of failing lets the sequence continue; the later steps run the
            // same check and also skip.
            if (_cancelButtonPressed || _didError)
                return Promise.Resolved();

            _loadingScreenService.AdvanceProgressBar();

            var loadGamePayloadPromise = new Promise();

            // Starts this fetch's retry budget from zero.
            _attempts = 0;

            var assetManifestPath = _manifestPathResolver.GetActivityManifestPath("Game", _gameCid);

            DoLoadGamePayload(loadGamePayloadPromise, assetManifestPath);

            return loadGamePayloadPromise;
        }

        /// <summary>
        /// Each call is one attempt. While _attempts is at most MaxAttempts and retries are
        /// enabled, a failure goes to the retry path; otherwise it is final. With MaxAttempts 3,
        /// attempts 1 to 3 retry on failure and a failure on attempt 4 is final, so up to four
        /// requests are made.
        /// </summary>
        private void DoLoadGamePayload(IPromise promise, string assetManifestPath)
        {
            _attempts++;

            if (_attempts <= _apiRetryHelper.MaxAttempts && _apiRetryHelper.Enabled)
            {
                var cdnRequest = _cdnRequestFactory.Create(assetManifestPath, "packet");
                _cdnService.GetText(cdnRequest)
                    .Then(gamePacket => LoadGamePayloadSuccess(gamePacket, promise))
                    .Catch(exception => LoadGamePayloadFailRetry(exception, promise, assetManifestPath));
            }
            else
            {
                // Same request as above; only the failure handler differs.
                var cdnRequest = _cdnRequestFactory.Create(assetManifestPath, "packet");
                _cdnService.GetText(cdnRequest)
                    .Then(gamePacket => LoadGamePayloadSuccess(gamePacket, promise))
                    .Catch(exception => LoadGamePayloadFail(exception, promise, assetManifestPath));
            }
        }

        /// <summary>
        /// Stores the packet and then resolves the step's promise, which lets the next step in the
        /// sequence start.
        /// </summary>
        private void LoadGamePayloadSuccess(string gamePacket, IPromise promise)
        {
            _logService.Info("Game packet loaded - " + gamePacket);

            OnGamePacketLoaded(gamePacket);

            promise.Resolve();
        }

        /// <summary>
        /// Logs and reports each failed attempt, then schedules the next attempt. The step's
        /// promise stays pending in the meantime. After a cancel, it resolves so the later steps
        /// can skip.
        /// </summary>
        private void LoadGamePayloadFailRetry(Exception exception, IPromise promise, string assetManifestPath)
        {
            if (!_cancelButtonPressed)
            {
                string debugText = "Gamepayload failed to load - " + assetManifestPath + ". attempt " + _attempts + " out of " + _apiRetryHelper.MaxAttempts + " failed.  Exception = " + exception.Message + ". Retrying.";
                
                _logService.Fatal(debugText);

                _activityService.ReportError(
                    CYDAVIK.Mastery.Reading.Activities.Payloads.ErrorSeverity.ERROR,
                    debugText,
                    "",
                    null);

                _coroutineServices.RunCoroutine(WaitOneSecondThenRetryGamePayload(promise, assetManifestPath));
            }
            else
            {
                promise.Resolve();
            }
        }

        /// <summary>
        /// Waits TimeOutDuration from the retry helper and then retries with the same promise, so
        /// the step settles only when an attempt succeeds or a final failure occurs.
        /// </summary>
        private IEnumerator<float> WaitOneSecondThenRetryGamePayload(IPromise promise, string assetManifestPath)
        {
            yield return _coroutineServices.WaitForSeconds(_apiRetryHelper.TimeOutDuration);
            DoLoadGamePayload(promise, assetManifestPath);
        }

        /// <summary>
        /// Final failure: sets _didError and fails the promise, which reaches
        /// OnUnrecoverableException through the Catch in Handle.
        /// </summary>
        private void LoadGamePayloadFail(Exception exception, IPromise promise, string assetManifestPath)
        {
            if (!_cancelButtonPressed)
            {
                var debugText = "Manifest Failed to Load: " + assetManifestPath + ". Exception - " + exception.Message;

                _logService.Fatal(debugText);

                _activityService.ReportError(
                    CYDAVIK.Mastery.Reading.Activities.Payloads.ErrorSeverity.ERROR,
                    debugText,
                    "",
                    null);

                _didError = true;
                promise.Fail(new Exception(debugText));
            }
            else
            {
                promise.Resolve();
            }
        }

        private void OnGamePacketLoaded(string gamePacket)
        {
            _gamePacket = gamePacket;
        }

        /// <summary>
        /// Switches to the requested scene, unless the step should skip or the scene is already
        /// current.
        /// </summary>
        private IPromise OnParsePayload()
        {
            _logService.Info("Opening game scene - " + _sceneInfo.SceneName);


            if (_cancelButtonPressed | _didError)
                return Promise.Resolved();

            _loadingScreenService.AdvanceProgressBar();


            // Already in the target scene, so no scene change is needed and the step resolves at
            // once.
            if (_sceneService.CurrentSceneName == _sceneInfo.SceneName)
            {
                return Promise.Resolved();
            }


            // The scene change is wrapped in a separate promise so that its result passes through
            // handlers that log the outcome and, on failure, set _didError.
            var promise = new Promise();

            _sceneService.ChangeScene(_sceneInfo)
                .Then(() => OnGameSceneOpenedSuccess(promise))
                .Catch(exception => GameSceneDidNotOpen(exception, promise));

            return promise;
        }

        private void OnGameSceneOpenedSuccess(IPromise promise)
        {
            _logService.Info("Game scene opened ok.");
            promise.Resolve();
        }

        /// <summary>
        /// Sets _didError so the remaining steps skip, then fails the step with a message that
        /// names the scene.
        /// </summary>
        private void GameSceneDidNotOpen(Exception exception, IPromise promise)
        {
            var debugText = "Game Scene Failed to Open: " + _sceneInfo.SceneName + ". Exception - " + exception.Message;

            _logService.Fatal(debugText);

            _activityService.ReportError(
                CYDAVIK.Mastery.Reading.Activities.Payloads.ErrorSeverity.ERROR,
                debugText,
                "",
                null);

            _didError = true;

            promise.Fail(new Exception(debugText));
        }

        /// <summary>
        /// Prepares the SDK container, resets the attempt counter and starts the first game scene
        /// load.
        /// </summary>
        private IPromise OnGameSceneOpened()
        {
            if (_cancelButtonPressed || _didError)
                return Promise.Resolved();

            _loadingScreenService.AdvanceProgressBar();

            _gameSdkSettings.Container.Inherit(_container);

            var promise = new Promise();

            _attempts = 0;

            // For example, a _gameCid of "123" gives the label "CID-123".
            var label = string.Format("CID-{0}", _gameCid);
            DoOpenGameScene(promise, label);

            return promise;
        }

        /// <summary>
        /// Each attempt builds a fresh game from the stored packet and loads its scene 0. _gameCid
        /// must be integer text, because Convert.ToInt32 throws on other text and turns null into
        /// 0.
        /// </summary>
        private void DoOpenGameScene(IPromise promise, string label)
        {
            _attempts++;

            // A missing packet or factory goes straight to the final failure path, without any
            // retries.
            if (!string.IsNullOrEmpty(_gamePacket) && _gameFactory != null)
            {
                _game = _gameFactory.Create(_gamePacket);

                _game.GameInfo = new CYDAVIK.GameSdk.V1.Games.GameInfo
                {
                    GameActivityId = Convert.ToInt32(_gameCid),
                    ActivityLabel = label,
                    ActivityType = "Game"
                };

                // Uses the same retry budget rule as DoLoadGamePayload.
                if (_attempts <= _apiRetryHelper.MaxAttempts && _apiRetryHelper.Enabled)
                {
                    _game.LoadScene(0, true)
                        .Then(scene => LoadGameSceneSuccess(promise))
                        .Catch(exception => LoadGameSceneFailRetry(exception, promise, label));
                }
                else
                {
                    _game.LoadScene(0, true)
                        .Then(scene => LoadGameSceneSuccess(promise))
                        .Catch(exception => LoadGameSceneFail(exception, promise, label));
                }
            }
            else
            {
                LoadGameSceneFail(new Exception("game packet is null. - " + _gameCid), promise, label);
            }
        }

        private void LoadGameSceneSuccess(IPromise promise)
        {
            promise.Resolve();
        }

        /// <summary>
        /// Tears down the failed game before the retry, so the next attempt starts from a new one.
        /// </summary>
        private void LoadGameSceneFailRetry(Exception exception, IPromise promise, string label)
        {
            if (!_cancelButtonPressed)
            {
                DestroyGame();

                string debugText = "Game Scene failed to load - " + label + ". attempt " + _attempts + " out of " + _apiRetryHelper.MaxAttempts + " failed.  Exception = " + exception.Message + ". Retrying.";

                _logService.Fatal(debugText);

                _activityService.ReportError(
                    CYDAVIK.Mastery.Reading.Activities.Payloads.ErrorSeverity.ERROR,
                    debugText,
                    "",
                    null);

                _coroutineServices.RunCoroutine(WaitOneSecondThenRetryGameScene(promise, label));
            }
            else
            {
                promise.Resolve();
            }
        }

        private IEnumerator<float> WaitOneSecondThenRetryGameScene(IPromise promise, string label)
        {
            yield return _coroutineServices.WaitForSeconds(_apiRetryHelper.TimeOutDuration);
            DoOpenGameScene(promise, label);
        }

        private void LoadGameSceneFail(Exception exception, IPromise promise, string label)
        {
            if (!_cancelButtonPressed)
            {
                // Removes the partly loaded game before reporting the failure.
                DestroyGame();

                var debugText = "Game Scene Failed to Load: " + label + ". Exception - " + exception.Message;

                _logService.Fatal(debugText);

                _activityService.ReportError(
                    CYDAVIK.Mastery.Reading.Activities.Payloads.ErrorSeverity.ERROR,
                    debugText,
                    "",
                    null);

                _didError = true;

                promise.Fail(new Exception(debugText));
            }
            else
            {
                promise.Resolve();
            }
        }

        /// <summary>
        /// Runs only on a clean load: it subscribes to end events and clears the end args left by
        /// the previous game.
        /// </summary>
        private IPromise OnGameReady()
        {
            if (!_cancelButtonPressed && !_didError)
            {
                AddListeners();

                _readingGameEndArgs = null;
                _loadingScreenService.AdvanceProgressBar();
            }

            return Promise.Resolved();
        }

        private void AddListeners()
        {
            // Removing first keeps each handler from being subscribed twice when another game
            // starts while the listeners are still attached.
            RemoveListeners();

            if (_gameTransitionService != null)
            {
                _gameTransitionService.OnGameEndBegin += OnGameEndBegin;
                _gameTransitionService.OnGameEndComplete += OnGameEndComplete;
            }
        }

        private void RemoveListeners()
        {
            if (_gameTransitionService != null)
            {
                _gameTransitionService.OnGameEndBegin -= OnGameEndBegin;
                _gameTransitionService.OnGameEndComplete -= OnGameEndComplete;
            }
        }

        /// <summary>
        /// On Complete without forceCID, disposes the game right away. With forceCID, disposal
        /// waits for OnGameEndComplete, which runs GoToCID. Exception and unknown end types show
        /// the error popup; Cancel does nothing here.
        /// </summary>
        private void OnGameEndBegin(GameEndedEventArgs args, bool forceCID)
        {
            switch (args.EndType)
            {
                case GameEndType.Complete:
                    if (!forceCID)
                        PromiseUtilities.Sequence(Dispose);
                    break;
                case GameEndType.Exception:
                    OnUnrecoverableException(args.Exception);
                    break;
                case GameEndType.Cancel:
                    break;
                default:
                    OnUnrecoverableException(new Exception(_unhandledQuitTypeExceptionPrefix + args.EndType.ToString()));
                    break;
            }
        }

        private void OnGameEndComplete(ReadingGameEndEventArgs args, bool forceCID)
        {
            // Unsubscribes so that each loaded game handles only one end.
            RemoveListeners();

            // Kept so that LoadNextCID can read ForcedCid after Dispose runs.
            _readingGameEndArgs = args;

            switch (args.EndType)
            {
                case GameEndType.Complete:
                    if (forceCID)
                    {
                        GoToCID();
                    }

                    break;
                case GameEndType.Exception:
                    // Without forceCID, this end type is handled only in OnGameEndBegin.
                    if (forceCID)
                    {
                        OnUnrecoverableException(args.Exception);
                    }

                    break;
                case GameEndType.Cancel:
                    break;
                default:
                    OnUnrecoverableException(args.Exception);
                    break;
            }
        }

        /// <summary>
        /// Disposes the current game before loading the next one; a failure in either step shows
        /// the error popup.
        /// </summary>
        private void GoToCID()
        {
            PromiseUtilities.Sequence(
                        Dispose,
                        LoadNextCID)
                    .Catch(OnUnrecoverableException);
        }

        private IPromise LoadNextCID()
        {
            // Loads the activity named by ForcedCid from the saved end args, passing an empty
            // second argument.
            return _featureInvocationFacade.LoadGame(_readingGameEndArgs.ForcedCid, "");
        }

        private void OnUnrecoverableException(Exception exception)
        {
            // Setting the flag makes any remaining steps in the Handle sequence skip.
            _didError = true;

            if (!_cancelButtonPressed)
            {
                _activityErrorScreenService.ShowPopup(true);
            }
        }

        /// <summary>
        /// Walks the active scenes from last to first, unloading each scene's bundles and then the
        /// scene itself; with 3 scenes, i runs 2, 1, 0. The SDK settings reset and the cached asset
        /// unload happen even when no game exists.
        /// </summary>
        private void DestroyGame()
        {
            if (_game != null)
            {
                var sceneCount = _game.ActiveScenes.Count;
                if (sceneCount > 0)
                {
                    for (var i = sceneCount - 1; i >= 0; i--)
                    {
                        _game.UnloadSceneBundles(_game.ActiveScenes[i].ScenePayload);
                        _game.UnloadScene(_game.ActiveScenes[i]);
                    }
                }

                _game.TearDown();
            }

            _gameSdkSettings.Reset();
            _contentFactory.UnloadCachedAssets();
        }

        /// <summary>
        /// Teardown happens synchronously, so the returned promise is already resolved.
        /// </summary>
        public override IPromise Dispose()
        {
            DestroyGame();
            return Promise.Resolved();
        }

        /// <summary>
        /// Last step of the sequence; it only logs and resolves.
        /// </summary>
        private IPromise CheckForCIDTool()
        {
            Debug.Log("EZ RESOLVE");
            return Promise.Resolved();
        }
        
        /// <summary>
        /// Checks if toggle CID pref exists & is set to true
        /// </summary>
        private bool EnabledForCID(string CID)
        {
            // The key is the prefix followed by the CID. It returns true only when the stored
            // value is exactly 1, and a missing key reads as 0.
            if (PlayerPrefs.GetInt(ReadingCIDTestorToolGlobals.PlayerPrefPrefix + CID, 0) != 1)
            {
                return false;
            }
            return true;
        }
        
        private bool IsCIDTestorActive()
        {
            // Returns true only when the stored value is exactly 1; a missing key reads as 0.
            if (PlayerPrefs.GetInt(ReadingCIDTestorToolGlobals.PlayerPrefActiveName, 0) != 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Waits 20 seconds; the enumerator has no step after the wait.
        /// </summary>
        private IEnumerator<float> WaitThenForceReturnToHub()
        {
            yield return _coroutineServices.WaitForSeconds(20f);
        }
    }
}
