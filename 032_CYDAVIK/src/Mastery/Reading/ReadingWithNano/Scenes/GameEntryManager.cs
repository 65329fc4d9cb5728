/*
 * Boots the activity when the entry scene is set up by running four promise steps in order. It
 * starts the game session, then stores level data from the activity start response in the game
 * data service. Next it loads and binds one audio mixer for each output channel that has a
 * matching asset, and finally it loads the home scene. A failure in the chain goes to a single
 * handler, which logs it, reports an unrecoverable error and shows the error screen with a back
 * action.
 */
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ActivityErrorScreen;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Features;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using CYDAVIK.JsonServices.V1.Interfaces;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Scenes
{
  /// <summary>
  /// GameEntrySettings supplies AudioMixerFormat and HomeScene, which the steps below read through
  /// Settings.
  /// </summary>
  internal class GameEntryManager : EntityComponent<GameEntrySettings>
  {
    [Inject] private IGameSessionService _gameSessionService = default;
    [Inject] private IContentFactory _contentFactory = default;
    [Inject] private IGameAudioService _gameAudioService = default;
    [Inject] private IContentLoadingService _contentLoadingService = default;
    [Inject] private IGameDataService _gameDataService = default;
    [Inject] private ILogService _logService = default;
    [Inject] private IGameActivityService _gameActivityService = default;
    [Inject] private ILearningAnalyticsService _learningAnalyticsService = default;
    [Inject] private IJsonService _jsonService = default;
    [Inject] private IFeatureInvocationFacade _featureInvocationFacade = default;
    [Inject] private IActivityErrorScreenService _activityErrorScreenService;
    [Inject] private IReadingActivityService _activityService = default;
    [Inject] private IGameSdkSettings _gameSdkSettings = default;

    /// <summary>
    /// The first content set of the scene payload, captured in Setup and searched later for audio
    /// mixer assets.
    /// </summary>
    private IContentSetPayload _contentSet;

    public override void Setup(GameEntrySettings entityComponentSettings)
    {
      base.Setup(entityComponentSettings);
      // This indexing runs before the promise chain exists, so an exception thrown here does not
      // reach OnUnrecoverableException.
      _contentSet = Entity.Scene.ScenePayload.ContentSets[0];
      // The steps run in the listed order, so StartGame is only called on the session service
      // after Initialize. The home scene is loaded only after the level data and the audio mixers
      // are in place.
      new Promise()
        .Sequence(
          StartGameSession,
          SetupGameData,
          SetupAudioMixers,
          LoadHomeScene
        )
        .Catch(OnUnrecoverableException);
    }

    /// <summary>
    /// Catch handler for the whole startup chain. It logs the exception as fatal and reports it as
    /// unrecoverable, passing an empty string and null as the last two arguments. It then wires the
    /// error screen's back button to GoToHub and shows the popup.
    /// </summary>
    private void OnUnrecoverableException(Exception exception)
    {
      var message = "Game Failed to start failed. (GameEntryManager) Exception = " + exception.Message;
      _logService.Fatal(message);
      _activityService.ReportError(ErrorSeverity.Unrecoverable, message, "", null);
      // The callback is assigned before ShowPopup, so the back button already has its action when
      // the popup appears.
      _activityErrorScreenService.BackButtonSelected = () => GoToHub();
      _activityErrorScreenService.ShowPopup(true);
    }

    /// <summary>
    /// Resets the SDK settings and unloads the content factory's cached assets; this method itself
    /// loads no scene.
    /// </summary>
    private void GoToHub()
    {
      _gameSdkSettings.Reset();
      _contentFactory.UnloadCachedAssets();
    }

    private IPromise StartGameSession()
    {
      Debug.Log("Starting Game Session");
      // Initializes the session with the Game of the current scene and a fixed identifier string.
      return _gameSessionService.Initialize(Entity.Scene.Game, "DROLA");
    }

    /// <summary>
    /// Wraps StartGame in a separate promise that resolves only once OnActivityStarted has handed
    /// the level data to the game data service. A failure from StartGame is forwarded by passing
    /// setupGameDataPromise.Fail to Catch.
    /// </summary>
    private IPromise SetupGameData()
    {
      Debug.Log("Setting up Game Data");
      var setupGameDataPromise = new Promise();
      // The extra argument to Then is the promise that OnActivityStarted receives as its second
      // parameter and resolves.
      _gameSessionService.StartGame<LevelDataPayload>(ActivityType.Extensive)
        .Then(OnActivityStarted, setupGameDataPromise)
        .Catch(setupGameDataPromise.Fail);

      return setupGameDataPromise;
    }
    
    /// <summary>
    /// Logs the serialized payload, then records an analytics start event with the activity name
    /// under "story_name". It stores the level data last and then resolves the promise passed in
    /// from SetupGameData.
    /// </summary>
    private void OnActivityStarted(
      ReadingActivityStartResponse<LevelDataPayload> response,
      IPromise activityStartedPromise
    )
    {
      Debug.Log("OnActivityStarted Called");
      Debug.Log("Start Activity payload: " + _jsonService.Serialize(response.GameData));
      var parameters = new Dictionary<string, object>();
      parameters.Add("story_name", response.ActivityInfo.Name);
      _learningAnalyticsService.LogStartActivity(ActivityType.Extensive, parameters);
      
      _gameDataService.SetLevelData(response.GameData);
      activityStartedPromise.Resolve();
    }

    /// <summary>
    /// Creates one load for each GameAudioOutputChannel value whose formatted mixer name is found
    /// in the content set. Channels without a matching asset are skipped without a message, and the
    /// step fails only when no channel matches.
    /// </summary>
    private IPromise SetupAudioMixers()
    {
      var audioMixerPromises = new List<IPromise>();
      var audioChannels = EnumUtilities.EnumerateValues<GameAudioOutputChannel>();
      
      foreach (var audioChannel in audioChannels)
      {
        // string.Format puts the enum value's name into the format. For example, a format of
        // "{0}Mixer" and a channel named X give the lookup name "XMixer".
        var audioMixerName = string.Format(Settings.AudioMixerFormat, audioChannel);
        var audioMixerPayload = _contentSet.FindByName(audioMixerName);
        if (audioMixerPayload != null)
        {
          var audioMixerPromise = _contentFactory
            .Load<AudioMixer>(audioMixerPayload)
            .Chain(OnAudioMixerLoaded, audioChannel);
          
          audioMixerPromises.Add(audioMixerPromise);
        }
      }

      // With no mixer assets found, the step returns an already failed promise, which reaches the
      // startup chain's Catch.
      if (audioMixerPromises.Count == 0)
      {
        _logService.Fatal("No AudioMixers loaded!");
        return Promise.Failed(new Exception("No AudioMixers loaded!"));
      }

      // The combined promise waits on the whole list through All, so LoadHomeScene follows only
      // after every listed mixer has been loaded and bound.
      var allAudioMixersPromise = new Promise();
      allAudioMixersPromise.All(audioMixerPromises);
      return allAudioMixersPromise;
    }
    
    /// <summary>
    /// Chain callback that binds the loaded mixer to the channel passed through from
    /// SetupAudioMixers. It then returns an already resolved promise so the chain can continue.
    /// </summary>
    private IPromise OnAudioMixerLoaded(AudioMixer audioMixer, GameAudioOutputChannel channel)
    {
      _gameAudioService.BindAudioMixer(channel, audioMixer);
      return Promise.Resolved();
    }
    
    private IPromise LoadHomeScene()
    {
      // Final step of the sequence; the promise returned by LoadScene becomes the result of the
      // step.
      return Entity.Scene.Game.LoadScene(Settings.HomeScene, true);
    }
  }
}
