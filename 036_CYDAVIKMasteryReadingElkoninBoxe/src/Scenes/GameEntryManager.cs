/*
 * Boots the game when the entry scene is set up: it starts the game session, requests the level
 * data and hands it to IGameDataService, loads and binds an AudioMixer for each audio channel
 * found in the scene's first content set, then loads the home scene. The steps run in that order
 * through one promise sequence. A failure in any step is logged as fatal, reported as a critical
 * activity error and shown as an error popup whose back button resets SDK settings and unloads
 * cached assets.
 */
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.ActivityErrorScreen;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Mastery.Reading.Features;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Scenes
{
    internal class GameEntryManager : EntityComponent<GameEntrySettings>
    {
        [Inject] private IGameSessionService _gameSessionService;
        [Inject] private IContentFactory _contentFactory;
        [Inject] private IGameAudioService _gameAudioService;
        [Inject] private IGameDataService _gameDataService;
        [Inject] private ILogService _logService;
        [Inject] private IJsonService _jsonService;
        [Inject] private ILearningAnalyticsService _learningAnalyticsService;
        [Inject] private IFeatureInvocationFacade _featureInvocationFacade;
        [Inject] private IActivityErrorScreenService _activityErrorScreenService;
        [Inject] private IReadingActivityService _activityService;
        [Inject] private IGameSdkSettings _gameSdkSettings;
        
        public override void Setup(GameEntrySettings entityComponentSettings)
        {
            base.Setup(entityComponentSettings);

            // Only the first content set is searched for audio mixers; the scene payload must hold
            // at least one.
            _contentSet = Entity.Scene.ScenePayload.ContentSets[0];

            // The steps are passed as method groups, so each one is invoked only when the sequence
            // reaches it, after the one before.
            new Promise().Sequence(new Func<IPromise>[] { StartGameSession,
                SetupGameData,
                SetupAudioMixers,
                LoadHomeScene }).Catch(OnUnrecoverableException);
        }
        
        private void OnUnrecoverableException(Exception exception)
        {
            var result = $"Game Failed to start failed. (GameEntryManager) Exception = {exception.Message}";
            _logService.Fatal(result);
            
            _activityService.ReportError(ErrorSeverity.CRITICAL, result);
            
            // Show popup
            _activityErrorScreenService.BackButtonSelected = () => GoToHub();
            _activityErrorScreenService.ShowPopup(true);
        }
        
        private void GoToHub()
        {
            // Called from the error popup's back button.
            _gameSdkSettings.Reset();
            _contentFactory.UnloadCachedAssets();
        }
        
        #region GameSessionStart
        private IPromise StartGameSession()
        {
            return _gameSessionService.Initialize(Entity.Scene.Game, "SoundHound");
        }

        private IPromise SetupGameData()
        {
            // The returned promise resolves only after OnActivityStarted stores the level data and
            // fails if StartGame fails; the analytics start event is logged at once, before the
            // start response arrives.
            IPromise promise = new Promise();
            _gameSessionService.StartGame<LevelDataPayload>().
                Then(OnActivityStarted, promise).
                Catch(promise.Fail);
            
            _learningAnalyticsService.LogStartActivity(ActivityType.Puzzle);

            return promise;
        }

        private void OnActivityStarted(ReadingActivityStartResponse<LevelDataPayload> response, IPromise activityStartedPromise)
        {
            Debug.Log($"Start Activity payload: {_jsonService.Serialize(response.GameData)}");
            _gameDataService.SetLevelData(response.GameData);
            activityStartedPromise.Resolve();
        }
        #endregion

        #region GameSetup
        private IPromise SetupAudioMixers()
        {
            List<IPromise> audioMixerPromisesList = new();

            GameAudioOutputChannel[] audioMixerChannelValues = EnumUtilities.EnumerateValues<GameAudioOutputChannel>();
            foreach (GameAudioOutputChannel channel in audioMixerChannelValues)
            {
                // Enum values format by name, so the content name is AudioMixerFormat with the
                // channel's name inserted; channels with no matching content are skipped.
                string audioMixerContentName = string.Format(Settings.AudioMixerFormat, channel);
                var audioMixerContentMetadata = _contentSet.FindByName(audioMixerContentName);
                if (audioMixerContentMetadata is not null)
                {
                    audioMixerPromisesList.Add(_contentFactory.Load<AudioMixer>(audioMixerContentMetadata).Chain(OnAudioMixerLoaded, channel));
                }
            }

            // Fails only when no channel found a mixer; a partial set is accepted.
            if(audioMixerPromisesList.Count == 0)
            {
                _logService.Fatal("No AudioMixers loaded!");
                return Promise.Failed(new Exception("No AudioMixers loaded!"));
            }

            // The returned promise is tied to every load through All, and each load binds its
            // mixer to its channel in OnAudioMixerLoaded.
            Promise promise = new();
            promise.All(audioMixerPromisesList);
            return promise;
        }

        private IPromise OnAudioMixerLoaded(AudioMixer audioMixer, GameAudioOutputChannel channel)
        {
            _gameAudioService.BindAudioMixer(channel, audioMixer);
            return Promise.Resolved();
        }

        private IPromise LoadHomeScene()
        {
            return Entity.Scene.Game.LoadScene(Settings.HomeScene, true);
        }
        #endregion
            
        #region Fields
        private IContentSetPayload _contentSet;
        #endregion
    }
}
