/*
 * Boots the game when its entity component is set up. It takes the first content set from the
 * scene payload, then runs four steps strictly in order: start the game session, start the
 * activity and store its level data, load and bind one audio mixer per output channel, and load
 * the home scene. A failure at any step reaches OnUnrecoverableException. That handler logs a
 * fatal error, reports a blocking error, and shows an error popup whose back button resets the SDK
 * settings and unloads cached assets.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.ActivityErrorScreen;
using CYDAVIK.Mastery.Reading.Features;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Scenes
{
    /// <summary>
    /// Immutable settings set once through the constructor. AudioMixerFormat is a composite format
    /// string whose {0} is replaced by each channel value.
    /// </summary>
    internal class GameEntrySettings: IEntityComponentSettings
    {
        public GameEntrySettings(string audioMixerFormat, string homeScene, string gameDataPath)
        {
            AudioMixerFormat = audioMixerFormat;
            HomeScene = homeScene;
            GameDataPath = gameDataPath;
        }
        
        public string AudioMixerFormat { get; private set; }
        public string HomeScene { get; private set; }
        public string GameDataPath { get; private set; }
    }
    
    internal class GameEntryManager : EntityComponent<GameEntrySettings>
    {
        [Inject] private IGameSessionService _gameSessionService;
        [Inject] private IContentFactory _contentFactory;
        [Inject] private IGameAudioService _gameAudioService;
        [Inject] private IContentLoadingService _contentLoadingService;
        [Inject] private IGameDataService _gameDataService;
        [Inject] private IGameActivityService _gameActivityService;
        [Inject] private ILearningAnalyticsService _learningAnalyticsService;
        [Inject] private IJsonService _jsonService;
        [Inject] private ILogService _logService;
        [Inject] private IFeatureInvocationFacade _featureInvocationFacade;
        [Inject] private IActivityErrorScreenService _activityErrorScreenService;
        [Inject] private IReadingActivityService _activityService;
        [Inject] private IGameSdkSettings _gameSdkSettings;

        private IContentSetPayload _contentSet;

        public override void Setup(GameEntrySettings entityComponentSettings)
        {
            base.Setup(entityComponentSettings);

            // Index 0 means the scene payload must carry at least one content set; otherwise this
            // line throws before the pipeline starts.
            _contentSet = Entity.Scene.ScenePayload.ContentSets[0];

            var pipeline = new Promise();
            // Each function runs only after the previous promise resolves, so level data is stored
            // before mixers load and the home scene loads last. The single Catch handles a failure
            // from any step.
            pipeline.Sequence(new Func<IPromise>[] { StartGameSession, SetupGameData, SetupAudioMixers, LoadHomeScene })
                .Catch(OnUnrecoverableException);
        }

        private void OnUnrecoverableException(Exception exception)
        {
            // Only the exception message is kept. The stack trace does not reach the log, the
            // error report or the popup.
            var originalExceptionMessage = exception.Message;
            var message = "Game Failed to start failed. (GameEntryManager) Exception = " + originalExceptionMessage;

            _logService.Fatal(message);
            
            _activityService.ReportError(ErrorSeverity.Blocking, message);
            
            _activityErrorScreenService.BackButtonSelected = () => GoToHub();
            
            _activityErrorScreenService.ShowPopup(true);
        }

        private void GoToHub()
        {
            _gameSdkSettings.Reset();
            _contentFactory.UnloadCachedAssets();
        }

        private IPromise StartGameSession()
        {
            var game = Entity.Scene.Game;

            return _gameSessionService.Initialize(game, "MasterSoundBlaster");
        }

        /// <summary>
        /// Returns its own promise. OnActivityStarted resolves it after storing the data, or the
        /// Catch fails it with StartGame's exception. The analytics start is logged right after
        /// StartGame is called, without waiting for it to finish.
        /// </summary>
        private IPromise SetupGameData()
        {
            var promise = new Promise();
            
            _gameSessionService.StartGame<LevelDataPayload>(ActivityType.MasterSoundBlaster)
                .Then(OnActivityStarted, promise).Catch(promise.Fail);
            
            _learningAnalyticsService.LogStartActivity(ActivityType.MasterSoundBlaster);

            return promise;
        }

        private void OnActivityStarted(ReadingActivityStartResponse<LevelDataPayload> response, IPromise activityStartedPromise)
        {
            // Serializes the whole payload into the Unity console on every start.
            Debug.Log("Start Activity payload: " + _jsonService.Serialize(response.GameData));
            _gameDataService.SetLevelData(response.GameData);

            activityStartedPromise.Resolve();
        }

        private IPromise SetupAudioMixers()
        {
            var promises = new List<IPromise>();
            // Each enum value is formatted by its name. With a format of "Mixer_{0}", a channel
            // named Music would look up "Mixer_Music".
            foreach (var channel in EnumUtilities.EnumerateValues<GameAudioOutputChannel>())
            {
                var payloadName = string.Format(Settings.AudioMixerFormat, channel);
                var mixerPayload = _contentSet.FindByName(payloadName);
                // Channels with no matching payload are skipped without a message; only a total
                // absence of mixers counts as a failure.
                if (mixerPayload != null)
                {
                    promises.Add(_contentFactory.Load<AudioMixer>(mixerPayload)
                        .Chain((audioMixer, gameAudioChannel) => OnAudioMixerLoaded(audioMixer, channel), channel));
                }
            }
            
            // A failed promise here stops the pipeline before the home scene loads and routes to
            // OnUnrecoverableException.
            if(promises.Count == 0)
            {
                _logService.Fatal("No AudioMixers loaded!");
                return Promise.Failed(new Exception("No AudioMixers loaded!"));
            }

            // The step resolves only when every found mixer has loaded and been bound.
            var promise = new Promise();
            promise.All(promises);

            return promise;
        }
        
        private IPromise OnAudioMixerLoaded(AudioMixer audioMixer, GameAudioOutputChannel channel)
        {
            _gameAudioService.BindAudioMixer(channel, audioMixer);
            return Promise.Resolved();
        }

        private IPromise LoadHomeScene()
        {
            return Entity.Scene.Game.LoadScene(Settings.HomeScene);
        }
    }
}
