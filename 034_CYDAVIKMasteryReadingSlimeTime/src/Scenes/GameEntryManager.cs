/*
 * Starts the game when its entity is set up. It takes the scene's first content set and hands four
 * steps to a promise Sequence in this order: start the game session, start the tutorial activity
 * and store its level data, load and bind an audio mixer for each output channel, and load the
 * home scene. A failure in the chain lands in OnUnrecoverableException. That handler logs and
 * reports a fatal error, then shows the error popup, whose back button resets the SDK settings and
 * unloads cached assets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Extensions;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Features;
using CYDAVIK.Mastery.Reading.ActivityErrorScreen;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld.Data;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Utilities;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Scenes
{
    internal class GameEntryManager : EntityComponent<GameEntrySettings>
	{
		[Inject] private IGameSessionService _gameSessionService;
		[Inject] private IContentFactory _contentFactory;
		[Inject] private IGameAudioService _gameAudioService;
		[Inject] private IContentLoadingService _contentLoadingService;
		[Inject] private IGameDataService _gameDataService;
		[Inject] private IGameActivityService _gameActivityService;
		[Inject] private IJsonService _jsonService;
		[Inject] private ILogService _logService;
		[Inject] private ILearningAnalyticsService _learningAnalyticsService;
		[Inject] private IFeatureInvocationFacade _featureInvocationFacade;
		[Inject] private IActivityErrorScreenService _activityErrorScreenService;
		[Inject] private IReadingActivityService _activityService;
		[Inject] private IGameSdkSettings _gameSdkSettings;

		private IContentSetPayload _contentSet;

		public override void Setup(GameEntrySettings entityComponentSettings)
		{
			base.Setup(entityComponentSettings);

			// Throws if the scene payload has no content sets; SetupAudioMixers looks its mixers
			// up in this one set.
			_contentSet = Entity.Scene.ScenePayload.ContentSets[0];

			new Promise()
				.Sequence(StartGameSession,
						  SetupGameData,
						  SetupAudioMixers,
						  LoadHomeScene)
						  .Catch(OnUnrecoverableException);
		}

		private void OnUnrecoverableException(Exception exception)
		{
			string errorValue = "Game Failed to start failed. (GameEntryManager) Exception = " + exception.Message;

			_logService.Fatal(errorValue);
			_activityService.ReportError(ErrorSeverity.Fatal, errorValue);
			// The back action is assigned before the popup is shown, so it is already in place
			// when the popup appears.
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
			return _gameSessionService.Initialize(Entity.Scene.Game, "SlimeOrChime");
		}

		private IPromise SetupGameData()
		{
			// A separate promise is returned and resolved only in OnActivityStarted, so whatever
			// chains on it waits for the activity's data; a failed start fails it through Catch.
			// LogStartActivity runs at once, without waiting for the start.
			IPromise promise = new Promise();

			_gameSessionService.StartGame<LevelDataPayload>(ActivityType.Tutorial)
				.Then(OnActivityStarted, promise).Catch(promise.Fail);

			_learningAnalyticsService.LogStartActivity(ActivityType.Tutorial);

			return promise;
		}

		private void OnActivityStarted(ReadingActivityStartResponse<LevelDataPayload> response, IPromise activityStartedPromise)
		{
			UnityEngine.Debug.Log("Start Activity payload: " + _jsonService.Serialize(response.GameData));
			// The promise from SetLevelData is not waited on; the activity promise resolves right
			// after the call.
			_gameDataService.SetLevelData(response.GameData);
            activityStartedPromise.Resolve();
		}

		private IPromise SetupAudioMixers()
		{
			var audioMixerPromises = new List<IPromise>();

			var audioOutputChannels = EnumUtilities.EnumerateValues<GameAudioOutputChannel>();

			foreach (var channel in audioOutputChannels)
			{
				// {0} in AudioMixerFormat is replaced by the channel's enum name; a channel with
				// no content of that name is skipped.
				var audioMixerName = string.Format(Settings.AudioMixerFormat, channel);

				IContentItemPayload audioMixerPayload = _contentSet.FindByName(audioMixerName);

				if (audioMixerPayload != null)
				{
					// Chain passes the channel along with the loaded mixer, so each mixer is bound
					// to its own channel.
					audioMixerPromises.Add(_contentFactory.Load<AudioMixer>(audioMixerPayload)
					                                      .Chain(OnAudioMixerLoaded, channel));
				}
	        }

	        // This step fails up front only when no channel matched any content; a partial match
	        // goes ahead with the mixers it found.
	        if (audioMixerPromises.Count == 0)
	        {
	        	_logService.Fatal("No AudioMixers loaded!");
	        	return Promise.Failed(new Exception("No AudioMixers loaded!"));
	        }

	        var promise = new Promise();

	        promise.All(audioMixerPromises);

	        return promise;
		}

		private IPromise OnAudioMixerLoaded(AudioMixer audioMixer, GameAudioOutputChannel channel)
		{
			_gameAudioService.BindAudioMixer(channel, audioMixer);

			return Promise.Resolved();
		}

		private IPromise LoadHomeScene()
		{
			UnityEngine.Debug.Log("Home scene should be loading");
			return Entity.Scene.Game.LoadScene(Settings.HomeScene, true);
		}
	}
}
