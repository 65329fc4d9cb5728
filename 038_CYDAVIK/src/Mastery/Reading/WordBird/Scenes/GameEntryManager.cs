/*
 * Starts the WordBird game when its scene entity is set up. It opens a game session, requests the
 * CVC activity and stores its level data, binds one audio mixer per output channel, then loads the
 * home scene. Setup chains these four promise-returning steps with Sequence and sends any failure
 * to one handler, which logs it, reports a fatal activity error and shows the error popup. The
 * mixer step searches the first content set of the scene payload by name.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.ActivityErrorScreen;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Features;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBird.GameData;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.WordBird.Scenes
{
    internal class GameEntryManager : EntityComponent<GameEntrySettings>
    {
        [Inject]
        private IGameSessionService _gameSessionService;

        [Inject]
        private IContentFactory _contentFactory;

        [Inject]
        private IGameAudioService _gameAudioService;

        [Inject]
        private IContentLoadingService _contentLoadingService;

        [Inject]
        private IGameDataService _gameDataService;

        [Inject]
        private IGameActivityService _gameActivityService;

        [Inject]
        private IJsonService _jsonService;

        [Inject]
        private ILogService _logService;

        [Inject]
        private ILearningAnalyticsService _learningAnalyticsService;

        [Inject]
        private IFeatureInvocationFacade _featureInvocationFacade;

        [Inject]
        private IActivityErrorScreenService _activityErrorScreenService;

        [Inject]
        private IReadingActivityService _activityService;

        [Inject]
        private IGameSdkSettings _gameSdkSettings;

        private IContentSetPayload _contentSet;

        public override void Setup(GameEntrySettings entityComponentSettings)
        {
            base.Setup(entityComponentSettings);

            // This assumes the scene payload carries at least one content set; only the first one
            // is used.
            _contentSet = Entity.Scene.ScenePayload.ContentSets[0];

            // The steps are passed in this order: the session is opened before the activity is
            // requested, and level data and mixers are set up before the home scene loads. A
            // failed step reaches OnUnrecoverableException through Catch.
            new Promise().Sequence(new Func<IPromise>[] { StartGameSession, SetupGameData, SetupAudioMixers, LoadHomeScene })
                    .Catch(OnUnrecoverableException);
        }

        private void OnUnrecoverableException(Exception exception)
        {
            string message = $"Game Failed to start failed. (GameEntryManager) Exception = {exception.Message}";
            _logService.Fatal(message);
            _activityService.ReportError(ErrorSeverity.Fatal, message);
            // The back-button handler is assigned before the popup is shown, so leaving the error
            // screen runs GoToHub, which resets the SDK settings and unloads cached assets.
            _activityErrorScreenService.BackButtonSelected = () => { GoToHub(); };
            _activityErrorScreenService.ShowPopup(true);
        }

        private void GoToHub()
        {
            _gameSdkSettings.Reset();
            _contentFactory.UnloadCachedAssets();
        }

        private IPromise StartGameSession()
        {
            return _gameSessionService.Initialize(Entity.Scene.Game, "WordBird");
        }

        private IPromise SetupGameData()
        {
            // OnActivityStarted receives this promise as an extra argument and resolves it; Catch
            // fails it if starting the activity fails, so the step ends only once the level data
            // is stored.
            IPromise onGameDataSetupPromise = new Promise();

            _gameSessionService.StartGame<LevelDataPayload>(ActivityType.CvcActivity).Then(OnActivityStarted, onGameDataSetupPromise).Catch(onGameDataSetupPromise.Fail);
            // The start is logged to analytics right after the request, without waiting for the
            // response.
            _learningAnalyticsService.LogStartActivity(ActivityType.CvcActivity);

            return onGameDataSetupPromise;
        }

        private void OnActivityStarted(ReadingActivityStartResponse<LevelDataPayload> response, IPromise activityStartedPromise)
        {
            // Logs the received payload as JSON, then stores it before resolving the step's
            // promise.
            Debug.Log("Start Activity payload: " + _jsonService.Serialize(response.GameData));
            _gameDataService.SetLevelData(response.GameData);
            activityStartedPromise.Resolve();
        }

        private IPromise SetupAudioMixers()
        {
            List<IPromise> audioMixerPromises = new List<IPromise>();

            // Every channel value is tried; string.Format puts the channel into the mixer name
            // format from the settings to build the asset name looked up in the content set.
            foreach (GameAudioOutputChannel channel in EnumUtilities.EnumerateValues<GameAudioOutputChannel>())
            {
                string audioMixerName = string.Format(Settings.AudioMixerFormat, channel);
                IContentItemPayload audioMixerContentItemPayload = _contentSet.FindByName(audioMixerName);

                // Channels with no matching content item are skipped without error; each one found
                // is loaded and then bound to its channel in OnAudioMixerLoaded.
                if (audioMixerContentItemPayload != null)
                {
                    audioMixerPromises.Add(_contentFactory.Load<AudioMixer>(audioMixerContentItemPayload)
                            .Chain(OnAudioMixerLoaded, channel));
                }
            }

            // The step fails only when no channel found a mixer, which ends startup through the
            // error handler.
            if (audioMixerPromises.Count == 0)
            {
                _logService.Fatal("No AudioMixers loaded!");
                return Promise.Failed(new Exception("No AudioMixers loaded!"));
            }

            Promise audioMixersLoadedPromise = new Promise();
            // The returned promise is tied to all of the mixer loads through All.
            audioMixersLoadedPromise.All(audioMixerPromises);

            return audioMixersLoadedPromise;
        }

        private IPromise OnAudioMixerLoaded(AudioMixer audioMixer, GameAudioOutputChannel channel)
        {
            _gameAudioService.BindAudioMixer(channel, audioMixer);

            return Promise.Resolved();
        }

        private IPromise LoadHomeScene()
        {
            Debug.Log("Home scene should be loading");
            // Runs last and loads the home scene named in the settings.
            return Entity.Scene.Game.LoadScene(Settings.HomeScene, true);
        }
    }
}
