/*
 * Runs one Sentence Show level from start to finish and serves as the base that concrete gameplay
 * types derive from. Setup starts a fixed chain of steps: it starts the session, overrides scene
 * lighting, loads world, audio, sprite and tile content, wires the back button, helping hand and
 * inactivity prompts, then plays the level intro and the first round. The order matters because
 * later steps read state that earlier ones set, such as the module name, GameWorldData,
 * WorldController and TileSetupInfo. Subclasses supply the intro, outro, round and question
 * sequences and the inactivity response. The menu and application-pause paths share the pause
 * flags and the animator list. GameEnd sends the collected end payloads and calls Dispose, which
 * restores the saved ambient lighting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.SentenceShow.GameData;
using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld;
using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld.Data;
using CYDAVIK.Mastery.Reading.SentenceShow.PlayerData;
using CYDAVIK.Mastery.Reading.SentenceShow.WordTile;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

namespace CYDAVIK.Mastery.Reading.SentenceShow.Gameplay
{
    /// <summary>
    /// TData supplies the Settings values read here: module fallback, data file names, sound bank
    /// keys and the colour blacklist passed to the world controller.
    /// </summary>
    internal abstract class GameplayController<TData> : EntityComponent<TData>
        where TData : IGameplaySettings
    {
        [Inject]
        protected IContainer Container { get; private set; }

        [Inject]
        private IGameSessionService _gameSessionService;

        [Inject]
        private IGameDataService _gameDataService;

        [Inject]
        protected IPlayerDataService PlayerDataService { get; private set; }

        [Inject]
        protected IJsonService _jsonService;

        [Inject]
        private ILoadingScreenService _loadingScreenService;

        [Inject]
        protected IContentLoadingService ContentLoadingService { get; private set; }
        
        [Inject]
        protected IGameCoroutineService _gameCoroutineService;

        [Inject]
        protected IReadingActivityService ReadingActivityService;

        /// <summary>
        /// Rebuilt from every child Animator on each OnPause, so animators created after setup are
        /// caught too.
        /// </summary>
        protected List<Animator> AnimatorsToPause = new List<Animator>();

        /// <summary>
        /// Holds only the animators that were enabled at pause time, so OnResume does not switch on
        /// animators that were already off.
        /// </summary>
        private List<Animator> _animatorsToResume = new List<Animator>();

        [Inject]
        private IHelpingHandService _helpingHandService;

        [Inject]
        protected IGameSoundBankLocator GameSoundBankLocator { get; private set; }

        [Inject]
        protected IGameAudioService GameAudioService { get; private set; }

        [Inject]
        protected IInactivityService InactivityService { get; private set; }

        [Inject]
        protected IWaitPromiseService WaitPromiseService { get; private set; }

        [Inject]
        protected IInjector _injector;

        [Inject]
        protected ISentenceShowTileFactory _tileFactory;

        [Inject]
        private ILookAtTargetFactory _lookAtTargetFactory;

        /// <summary>
        /// Null until LoadTileInfo resolves; SetupLookAtFactory reads its LookAtData and therefore
        /// comes after LoadTileInfo in the sequence.
        /// </summary>
        protected TileSetupInfo TileSetupInfo;

        protected IGameWorldController WorldController { get; private set; }

        protected IContentSetPayload ContentSet { get; private set; }

        protected SpriteDictionary Sprites { get; private set; }

        protected GameWorldData GameWorldData { get; private set; }

        [Inject]
        protected IBackButtonService BackButton { get; private set; }

        [Inject]
        protected ILearningAnalyticsService LearningAnalyticsService { get; private set; }

        /// <summary>
        /// GameEnd wraps this list into the end-activity request; nothing in this class adds
        /// entries, so they must be added before GameEnd runs.
        /// </summary>
        public List<SentenceShowEndActivityDataPayload> EndActivityPayload = new List<SentenceShowEndActivityDataPayload>();
        public List<SentenceShowAttemptDataPayload> RoundAttempts = new List<SentenceShowAttemptDataPayload>();

        /// <summary>
        /// Captured by SavePreviousLightingSettings before the base settings overwrite them, and
        /// written back by ResetLighting during Dispose.
        /// </summary>
        private AmbientMode _prevAmbientMode;
        private Color _prevAmbientColor;

        /// <summary>
        /// Stays empty until StartGameSession sets it; SetupSounds and SetupCardSprites build
        /// bundle names from it, so they must run after that step.
        /// </summary>
        private string _moduleName = "";
        /// <summary>
        /// Time.time stamps used to turn background and pause spans into milliseconds; they are
        /// reset to 0 once the span has been reported.
        /// </summary>
        private float _backgroundTime = 0f;
        private float _pauseTime = 0f;

        /// <summary>
        /// _autoPaused marks a pause caused by the application rather than the menu, so only that
        /// kind of pause is lifted automatically when the app returns.
        /// </summary>
        private bool _isPaused = false;
        private bool _autoPaused = false;

        public override void Setup(TData entityComponentSettings)
        {
            base.Setup(entityComponentSettings);

            // The returned promise is not kept, so Setup returns at once while the steps carry on
            // asynchronously.
            SetupAsync();
        }

        private IPromise SetupAsync()
        {
            // Only the first content set is used, and every content load below reads from it; an
            // empty collection throws here.
            ContentSet = Entity.Scene.ScenePayload.ContentSets[0];
            return PromiseUtilities.Sequence(new List<Func<IPromise>>
            {
                StartGameSession,
                SavePreviousLightingSettings,
                ApplyBaseLightSettings,
                SetNewAmbientLightColor,
                SetupWorldData,
                SetupWorldController,
                SetupAudioMixers,
                SetupSounds,
                SetupPhonemeBlendValues,
                SetupBackButton,
                SetupHelpingHand,
                SetupInactivityService,
                SetupCardSprites,
                LoadTileInfo,
                SetupLookAtFactory,
                ResetForLevel,
                HideLoadingScreen,
                PlayLevelIntroSequence,
                TryStartNextRound
            });
        }

        /// <summary>
        /// Starts the activity with the server; its start payload is the level, which the module
        /// name and the later steps read.
        /// </summary>
        private IPromise StartGameSession()
        {
            // The level data in the start response is stored before LogStartActivity runs and
            // before the module name is resolved.
            return _gameSessionService.StartGame<LevelDataPayload>()
                .Chain(response => _gameDataService.SetLevelData(response.GameData))
                .Then(() =>
                {
                    LearningAnalyticsService.LogStartActivity();
                    // A non-empty module from player data wins; otherwise Settings.Module is used.
                    // For example, with Module "" and Settings.Module "M1", the sprites come from
                    // "M1_Sprites" and the voice banks are "M1_Narrator_VO" and "M1_Tile_VO".
                    _moduleName = string.IsNullOrEmpty(PlayerDataService.Module) ? Settings.Module : PlayerDataService.Module;
                });
        }

        private IPromise SetupLookAtFactory()
        {
            var model = new LookAtTargetModel(TileSetupInfo.LookAtData);
            _lookAtTargetFactory.Setup(model);
            return Promise.Resolved();
        }

        private IPromise SetupWorldData()
        {
            // Loads the JSON named by Settings.GameWorldDataName; SetupWorldController then hands
            // the stored result to the world controller, so this step must come first.
            return ContentLoadingService.LoadAndDeserializeJson<GameWorldData>(ContentSet, Settings.GameWorldDataName).Chain(SetGameWorldData);
        }

        private IPromise SetGameWorldData(GameWorldData worldData)
        {
            GameWorldData = worldData;
            return Promise.Resolved();
        }

        private IPromise SetupCardSprites()
        {
            // Loads item "SpriteDictionary" from the bundle named after the module, for example
            // "M1_Sprites".
            IContentItemPayload spriteDictionaryPayload = new RuntimeContentItemPayload(
                $"SpriteDictionary",
                "SpriteDictionary",
                _moduleName + "_Sprites",
                "AssetBundle");

            return ContentLoadingService.LoadContentItem<SpriteDictionary>(spriteDictionaryPayload).Chain(SetSprites);
        }

        public IPromise SetSprites(SpriteDictionary sprites)
        {
            Sprites = sprites;
            return Promise.Resolved();
        }

        protected IPromise LoadTileInfo()
        {
            return ContentLoadingService.LoadContentItem<TileSetupInfo>(ContentSet, "TileSetupInfo")
                .Then(SetupTileInfo);
        }

        private IPromise SetupTileInfo(TileSetupInfo tileSetupInfo)
        {
            TileSetupInfo = tileSetupInfo;

            // Dependencies are injected into the loaded asset before Init runs on this transform,
            // and only then does the tile factory receive the same instance.
            _injector.Inject(TileSetupInfo);
            TileSetupInfo.Init(transform);
            _tileFactory.Setup(TileSetupInfo);

            return Promise.Resolved();
        }

        protected virtual IPromise SetupWorldController()
        {
            // The controller is resolved from the container rather than injected; SetupHelpingHand
            // later assigns to it, so this step must come first.
            WorldController = Container.Resolve<IGameWorldController>();

            return PromiseUtilities.Sequence(new List<Func<IPromise>>
            {
                () => WorldController.Setup(transform, GameWorldData, Entity.Scene, ContentSet, Settings.ColorsBlacklist),
                () => { return Promise.Resolved(); },
            });
        }

        /// <summary>
        /// Binds one mixer to each output channel (item "AudioMixer-{channel}" of the shared
        /// "AudioMixers" bundle); a sound plays only on a channel that has its mixer.
        /// </summary>
        private IPromise SetupAudioMixers()
        {
            List<IPromise> audioMixerLoadingPromises = new List<IPromise>();
            foreach (GameAudioOutputChannel channel in EnumUtilities.EnumerateValues<GameAudioOutputChannel>())
            {
                string mixerKey = $"AudioMixer-{channel}";
                IContentItemPayload payload = new RuntimeContentItemPayload(mixerKey, mixerKey, "AudioMixers", "AssetBundle");
                // Each mixer is bound in the continuation of its own load.
                audioMixerLoadingPromises.Add(ContentLoadingService.LoadContentItem<UnityEngine.Audio.AudioMixer>(payload)
                    .Then(audioMixer => GameAudioService.BindAudioMixer(channel, audioMixer)));
            }

            return PromiseUtilities.All(audioMixerLoadingPromises);
        }

        private IPromise SetupSounds()
        {
            // Copies the settings list so the two module banks added below do not change
            // Settings.SoundBankKeys.
            List<string> soundBankKeys = new List<string>(Settings.SoundBankKeys);
            soundBankKeys.Add(_moduleName + "_Narrator_VO");
            soundBankKeys.Add(_moduleName + "_Tile_VO");

            List<IPromise> soundBankLoadingPromises = new List<IPromise>();
            foreach (var key in soundBankKeys)
            {
                // For key "M1_Tile_VO", the item is "M1_Tile_VO-SoundBank" in bundle "M1_Tile_VO";
                // the payload is cached under the key before LoadBank is called with that same
                // key.
                var soundBankKey = key + "-SoundBank";
                IContentItemPayload payload = new RuntimeContentItemPayload(
                    soundBankKey,
                    soundBankKey,
                    key,
                    "AssetBundle"
                );
                GameSoundBankLocator.CacheContentItem(key, payload);
                soundBankLoadingPromises.Add(GameSoundBankLocator.LoadBank(key));
            }

            if (soundBankLoadingPromises.Count == 0)
            {
                Debug.Log("no sound banks to load");
                return Promise.Resolved();
            }

            return PromiseUtilities.All(soundBankLoadingPromises);
        }

        private IPromise SetupPhonemeBlendValues()
        {
            // The deserialized blend values go straight to the game data service.
            return ContentLoadingService.LoadAndDeserializeJson<PhonemeBlendDataPayload>(ContentSet, Settings.PhonemeBlendValuesDataName).Chain(_gameDataService.SetPhonemeBlendValues);
        }

        private IPromise SetupHelpingHand()
        {
            // Assigning to WorldController would throw if it were still null, which is why this
            // step follows SetupWorldController.
            _helpingHandService.SetScaleOffset(new Vector3(0.1f, 0.1f, 0.1f));
            WorldController.HelpingHand = _helpingHandService;
            return Promise.Resolved();
        }

        protected virtual IPromise SetupInactivityService()
        {
            // Three prompts at 10, 20 and 30 seconds share one handler, and only the last passes
            // true. The CancelTimer call comes after them, so the timer is stopped when this step
            // ends.
            InactivityService.AddPrompt(10f, false, OnInactiveThresholdReached);
            InactivityService.AddPrompt(20f, false, OnInactiveThresholdReached);
            InactivityService.AddPrompt(30f, true, OnInactiveThresholdReached);

            InactivityService.CancelTimer();
            return Promise.Resolved();
        }

        protected abstract IPromise OnInactiveThresholdReached();

        /// <summary>
        /// Turns an exception thrown synchronously by Play into a failed promise, so callers that
        /// chain on the result see a rejection instead of an unhandled throw.
        /// </summary>
        protected IPromise PlaySound(string soundToPlay)
        {
            try
            {
                return GameAudioService.Play(soundToPlay);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return Promise.Failed(e);
            }
        }

        /// <summary>
        /// The base version resets only player data; overrides can add level-specific resets.
        /// </summary>
        protected virtual IPromise ResetForLevel()
        {
            PlayerDataService.ResetForLevel();
            return Promise.Resolved();
        }

        /// <summary>
        /// When no further round is available, the level outro plays with isSuccess false.
        /// Otherwise the round state is reset and the round intro is chained after it.
        /// </summary>
        protected IPromise TryStartNextRound()
        {
            if (!PlayerDataService.TryProceedToNextRound())
            {
                return PlayLevelOutroSequence(false);
            }

            return ResetForRound().Chain(PlayRoundIntroSequence);
        }

        protected IPromise HideLoadingScreen()
        {
            _loadingScreenService.ShowScreen(false);
            return Promise.Resolved();
        }

        protected abstract IPromise PlayLevelIntroSequence();
        protected abstract IPromise PlayLevelOutroSequence(bool isSuccess);
        protected abstract IPromise PlayRoundIntroSequence();
        protected abstract IPromise PlayQuestionSequence();

        protected virtual IPromise ResetForRound()
        {
            PlayerDataService.ResetForRound();
            return Promise.Resolved();
        }

        private IPromise SetupBackButton()
        {
            // Handlers are attached only after Initialize resolves. Cancel and No both resume,
            // while Yes ends the game as a failure.
            return BackButton.Initialize(MenuType.Small, Entity.Scene.GameObject.transform).Then(() =>
            {
                BackButton.BackButtonSelected += OnPause;
                BackButton.CancelButtonSelected += OnResume;
                BackButton.NoButtonSelected += OnResume;
                BackButton.YesButtonSelected += () => { GameEnd(false); };
            });
        }

        protected void OnPause()
        {
            AnimatorsToPause = GetComponentsInChildren<Animator>().ToList();

            LearningAnalyticsService.LogPause(true);
            _isPaused = true;
            _autoPaused = false;

            // The list is cleared before refilling so that a second pause does not pile up
            // duplicates.
            _animatorsToResume.Clear();
            foreach (var animator in AnimatorsToPause)
            {
                if (animator.enabled)
                {
                    animator.enabled = false;
                    _animatorsToResume.Add(animator);
                }
            }
            GameAudioService.PauseAll();
            _gameCoroutineService.PauseAll();
            DOTween.PauseAll();

            // Null checks are needed because an application pause can arrive before
            // SetupWorldController has run.
            if (WorldController != null && WorldController.HelpingHand != null)
            {
                WorldController.HelpingHand.Pause();
            }
        }

        protected void OnResume()
        {
            LearningAnalyticsService.LogPause(false);
            _isPaused = false;
            _autoPaused = false;

            foreach (var animator in _animatorsToResume)
            {
                animator.enabled = true;
            }
            _animatorsToResume.Clear();
            GameAudioService.ResumeAll();
            _gameCoroutineService.ResumeAll();
            DOTween.PlayAll();

            if (WorldController != null && WorldController.HelpingHand != null)
            {
                WorldController.HelpingHand.Resume();
            }
        }

        /// <summary>
        /// Unity calls this when the application is suspended or restored. The unpause event
        /// carries the span in milliseconds: paused at 12.0 s and restored at 15.5 s gives 3500.
        /// </summary>
        protected void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                _pauseTime = Time.time;
                var activityPauseEvent = new ActivityPauseEvent();
                ReadingActivityService.AddAnalyticsEvent(activityPauseEvent);
            }
            else
            {
                var activityUnpauseEvent = new ActivityUnpauseEvent((Time.time - _pauseTime) * 1000);
                ReadingActivityService.AddAnalyticsEvent(activityUnpauseEvent);
                _pauseTime = 0f;
            }

            // Auto-pauses only when the menu has not already paused the game. _autoPaused is set
            // after OnPause because OnPause clears it.
            if (pause && !_isPaused)
            {
                OnPause();
                _autoPaused = true;
            }
            else if (!pause && _autoPaused)
            {
                OnResume();
            }
        }

        protected void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                // The cast to long drops the fraction: background at 20.0 s and focus at 21.2345 s
                // gives about 1234 ms. If focus arrives while _backgroundTime is 0, the span is
                // measured from time 0.
                var gameResumeEvent = new ResumeFromBackgroundEvent((long)((Time.time - _backgroundTime) * 1000));
                ReadingActivityService.AddAnalyticsEvent(gameResumeEvent);
                
                _backgroundTime = 0f;
            }
            else
            {
                _backgroundTime = Time.time;
                var goToBackground = new GoToBackgroundEvent();
                ReadingActivityService.AddAnalyticsEvent(goToBackground);
            }
        }

        private void OnActivityEndedSuccessfully(ReadingActivityEndResponse response)
        {
            LogService.Info("Activity ended successfully.");
            Dispose();
        }

        private void OnActivityEndFailure(Exception exception)
        {
            LogService.FatalFormat("Activity End failed, with exception: {0}", exception);
            Dispose();
        }

        /// <summary>
        /// Kills the coroutines tagged "SentenceShowCoreCoroutine" and "HelpingHandFollow" and
        /// restores ambient lighting. GameEnd and both end handlers call it, so it can run more
        /// than once.
        /// </summary>
        public virtual void Dispose()
        {
            _gameCoroutineService.KillAll("SentenceShowCoreCoroutine");
            _gameCoroutineService.KillAll("HelpingHandFollow");
            ResetLighting();
        }

        private IPromise SavePreviousLightingSettings()
        {
            // This step must run before ApplyBaseLightSettings, or the saved values would be the
            // overridden ones.
            _prevAmbientMode = RenderSettings.ambientMode;
            _prevAmbientColor = RenderSettings.ambientLight;
            return Promise.Resolved();
        }

        private IPromise SetNewAmbientLightColor()
        {
            SetAmbientLighting("695E5B");
            return Promise.Resolved();
        }

        private void SetAmbientLighting(Color lightColor, AmbientMode ambientMode = AmbientMode.Flat)
        {
            RenderSettings.ambientLight = lightColor;
            RenderSettings.ambientMode = ambientMode;
        }

        protected void SetAmbientLighting(string colorHex, AmbientMode ambientMode = AmbientMode.Flat)
        {
            Color newColor = new Color();
            // The "#" is prepended, so colorHex is passed without it. A failed parse is logged,
            // and the lighting is still set with whatever value the parse left in newColor.
            if (!ColorUtility.TryParseHtmlString("#" + colorHex, out newColor))
            {
                Debug.LogError("Failed to parse hex color: " + colorHex);
            }
            SetAmbientLighting(newColor, ambientMode);
        }

        private void ResetLighting()
        {
            RenderSettings.ambientMode = _prevAmbientMode;
            RenderSettings.ambientLight = _prevAmbientColor;
        }

        private IPromise ApplyBaseLightSettings()
        {
            // The step after this one replaces the black ambient with the hex colour, still in
            // flat mode. ResetLighting restores only the mode and the colour, so the reflection
            // and intensity values set here remain afterwards.
            RenderSettings.customReflection = null;
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = Color.black;
            RenderSettings.ambientIntensity = 1f;
            RenderSettings.reflectionIntensity = 0f;
            return Promise.Resolved();
        }

        protected void GameEnd(bool isSuccess)
        {
            // Wraps every payload gathered in EndActivityPayload and stamps it with the game's
            // activity id before it is logged and sent.
            var activityRequest = new AdaptiveScoringDataPayload<SentenceShowEndActivityDataPayload>(EndActivityPayload);
            activityRequest.ActivityId = Entity.Scene.Game.GameInfo.GameActivityId.ToString();

            Debug.Log("End Activity Request: " + _jsonService.Serialize(activityRequest));

            // The same RoundsPassed count and success flag go to both the analytics log and the
            // session end call.
            LearningAnalyticsService.LogEndActivity(isSuccess ? GameEndType.Success : GameEndType.Fail, PlayerDataService.RoundsPassed);
            _gameSessionService.EndGame(new GameEndedEventArgs(isSuccess ? GameEndType.Success :  GameEndType.Fail), activityRequest, PlayerDataService.RoundsPassed);
            
            Debug.Log("Game is ending here, score :" + PlayerDataService.RoundsPassed);
            Dispose();
        }
    }
}
