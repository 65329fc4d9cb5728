/*
 * Serves as the abstract base for a scene's gameplay component. Setup fires a fixed promise chain
 * that saves and then overrides ambient lighting, loads world, sound and JSON data from the
 * scene's first content set, builds the world controller and hooks its input events, and wires the
 * helping hand, back button and inactivity service. The chain then plays the subclass's level
 * intro, hides the loading screen and starts the first round. Subclasses supply the intro and
 * outro sequences and the button, lever and drag handlers, and must assign ScoreService
 * themselves. Back-button pauses and operating-system pauses share the _isPaused and _autoPaused
 * flags and one list of animators to re-enable. GameEnd reports the result and then calls Dispose,
 * which unhooks the world controller, kills coroutines by tag and restores the saved lighting, so
 * setup must have got at least past the world controller step.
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
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld.Data;
using CYDAVIK.Mastery.Reading.SlimeTime.Inactivity;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.Mastery.Reading.SlimeTime.Touches;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay
{
    /// <summary>
    /// Generic over its settings type, so each mode supplies its own data names, sound bank keys
    /// and colour blacklist through Settings.
    /// </summary>
    internal abstract class GameplayController<TData> : EntityComponent<TData>
        where TData : IGameplaySettings
    {
        /// <summary>
        /// Per-level slime tints as 0 to 1 RGB with alpha left at 1. GetLevelColor picks pink for
        /// level one, green for the boss game and cyan for level two.
        /// </summary>
        public static Color SlimeColorPink = new Color(0.694f, 0.396f, 0.772f);
        public static Color SlimeColorCyan = new Color(0.294f, 0.992f, 0.972f);
        public static Color SlimeColorGreen = new Color(0.419f, 0.921f, 0.6f);
        /// <summary>
        /// Created with the component rather than injected, so its own dependencies are filled in
        /// later by SetupInactivityService through _injector.
        /// </summary>
        protected ISlimeTimeInactivityService GameInactivityService = new SlimeTimeInactivityService();

        [Inject] private IGameSessionService _gameSessionService;

        [Inject] private IGameDataService _gameDataService = null;

        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;

        [Inject] private IMvcFactory _mvcFactory;

        [Inject] private IGameActivityService _gameActivityService;

        [Inject] protected IJsonService _jsonService;

        [Inject] protected IInjector _injector;

        [Inject] private ILoadingScreenService _loadingScreenService;

        [Inject] protected ICameraVectorResolver _cameraVectorResolver;

        [Inject] protected IReadingActivityService ReadingActivityService;

        [Inject] private IHelpingHandService _helpingHandService;

        /// <summary>
        /// Refilled on every OnPause from the animators found under this object, so earlier
        /// contents are discarded.
        /// </summary>
        protected List<Animator> AnimatorsToPause = new List<Animator>();
        /// <summary>
        /// Holds only the animators that OnPause itself switched off. ResumeFunctions re-enables
        /// exactly these, so animators that were already disabled stay disabled.
        /// </summary>
        private List<Animator> _animatorsToResume = new List<Animator>();
        private float _backgroundTime;
        /// <summary>
        /// Ambient mode and colour captured before ApplyBaseLightSettings overwrites them, and put
        /// back by ResetLighting in Dispose.
        /// </summary>
        private AmbientMode _prevAmbientMode;
        private Color _prevAmbientColor;
        /// <summary>
        /// _isPaused is set by any pause. _autoPaused is set only when OnApplicationPause started
        /// the pause, and only such a pause is lifted automatically when the application comes
        /// back.
        /// </summary>
        private bool _isPaused;
        private bool _autoPaused;

        [Inject] protected IContainer Container { get; private set; }
        [Inject] protected IPlayerDataService PlayerDataService { get; private set; }
        [Inject] protected IContentLoadingService ContentLoadingService { get; private set; }
        [Inject] protected IGameSoundBankLocator GameSoundBankLocator { get; private set; }
        [Inject] protected IGameAudioService GameAudioService { get; private set; }
        [Inject] protected IWaitPromiseService WaitPromiseService { get; private set; }
        [Inject] protected IBackButtonService BackButton { get; private set; }
        [Inject] protected ILearningAnalyticsService LearningAnalyticsService { get; private set; }
        [Inject] protected IGameCoroutineService GameCoroutineService { get; private set; }
        /// <summary>
        /// Set once in SetupAsync to the scene's first content set; every JSON and sound bank load
        /// below reads from it.
        /// </summary>
        protected IContentSetPayload ContentSet { get; private set; }
        protected GameWorldData GameWorldData { get; private set; }
        protected IGameWorldController WorldController { get; private set; }
        /// <summary>
        /// Never assigned in this class. A subclass must set it before ResetForRound or GameEnd
        /// run, since both dereference it.
        /// </summary>
        protected IScoreService ScoreService { get; set; }

        /// <summary>
        /// Runs the base setup first, then starts the async chain without waiting for or observing
        /// its result.
        /// </summary>
        public override void Setup(TData entityComponentSettings)
        {
            base.Setup(entityComponentSettings);
            SetupAsync();
        }

        private IPromise SetupAsync()
        {
            // Only the first content set is used; every later load step reads from it.
            ContentSet = Entity.Scene.ScenePayload.ContentSets[0];

            // Each step runs in the listed order, and several depend on earlier ones. Lighting is
            // saved before it is overridden, world data is loaded before the world controller that
            // receives it, and the helping hand and inactivity service need WorldController to
            // exist. The loading screen hides and the first round starts only after the level
            // intro resolves.
            return PromiseUtilities.Sequence(
                SavePreviousLightingSettings,
                ApplyBaseLightSettings,
                SetupWorldData,
                ResetPlayerData,
                SetupWorldController,
                SetupSounds,
                SetupPhonemeBlendValues,
                SetupOnsetDelay,
                SetupHelpingHand,
                SetupBackButton,
                SetupInactivityService,
                ResetForLevel,
                PlayLevelIntroSequence,
                HideLoadingScreen,
                TryStartNextRound
            );
        }

        /// <summary>
        /// Checks level one, then the boss game, then level two, so the first true flag wins. As a
        /// side effect it recolours the slime materials to match before returning the texture. With
        /// no flag set it returns null and leaves the materials unchanged.
        /// </summary>
        protected Texture GetLevelTexture()
        {
            if (PlayerDataService.IsLevelOneGame)
            {
                Entity.Scene.GameObject.GetComponentInChildren<SlimeMaterialChanger>()
                    .MakeMaterialsPink();
                return Entity.Scene.GameObject.GetComponentInChildren<SlimeMaterialChanger>()
                    .PinkTexture;
            }

            if (PlayerDataService.IsBossGame)
            {
                Entity.Scene.GameObject.GetComponentInChildren<SlimeMaterialChanger>()
                    .MakeMaterialsGreen();
                return Entity.Scene.GameObject.GetComponentInChildren<SlimeMaterialChanger>()
                    .GreenTexture;
            }

            if (PlayerDataService.IsLevelTwoGame)
            {
                Entity.Scene.GameObject.GetComponentInChildren<SlimeMaterialChanger>()
                    .MakeMaterialsCyan();
                return Entity.Scene.GameObject.GetComponentInChildren<SlimeMaterialChanger>()
                    .CyanTexture;
            }

            return null;
        }

        /// <summary>
        /// Uses the same flag order as GetLevelTexture but only returns the slime bits texture,
        /// without touching the materials. Returns null when no level flag is set.
        /// </summary>
        protected Texture GetLevelTextureSlimeBits()
        {
            if (PlayerDataService.IsLevelOneGame)
            {
                return Entity.Scene.GameObject.GetComponentInChildren<SlimeMaterialChanger>()
                    .PinkTextureSlimeBits;
            }

            if (PlayerDataService.IsBossGame)
            {
                return Entity.Scene.GameObject.GetComponentInChildren<SlimeMaterialChanger>()
                    .GreenTextureSlimeBits;
            }

            if (PlayerDataService.IsLevelTwoGame)
            {
                return Entity.Scene.GameObject.GetComponentInChildren<SlimeMaterialChanger>()
                    .CyanTextureSlimeBits;
            }

            return null;
        }

        /// <summary>
        /// Uses the same flag order; the fallback Color.clear is fully transparent black.
        /// </summary>
        protected Color GetLevelColor()
        {
            if (PlayerDataService.IsLevelOneGame) return SlimeColorPink;
            if (PlayerDataService.IsBossGame) return SlimeColorGreen;
            if (PlayerDataService.IsLevelTwoGame) return SlimeColorCyan;

            return Color.clear;
        }

        /// <summary>
        /// Loads the JSON named by Settings.PhonemeBlendValuesDataName from the content set and
        /// hands the deserialized payload to the game data service once it arrives.
        /// </summary>
        private IPromise SetupPhonemeBlendValues()
        {
            Debug.Log("SetupPhonemeBlendValues Called " + Settings.PhonemeBlendValuesDataName);
            return ContentLoadingService.LoadAndDeserializeJson<PhonemeBlendDataPayload>(
                ContentSet, Settings.PhonemeBlendValuesDataName
            ).Chain(_gameDataService.SetPhonemeBlendValues);
        }

        /// <summary>
        /// Same load-then-store pattern as SetupPhonemeBlendValues, applied to the onset delay
        /// data.
        /// </summary>
        private IPromise SetupOnsetDelay()
        {
            Debug.Log("SetupOnsetDelay Called " + Settings.OnsetDelayDataName);
            return ContentLoadingService.LoadAndDeserializeJson<OnsetDelayDataPayload>(
                ContentSet, Settings.OnsetDelayDataName
            ).Chain(_gameDataService.SetOnsetDelay);
        }

        /// <summary>
        /// Subscribes only after Initialize resolves. The back button opens the pause, Cancel and
        /// No both resume, and Yes ends the game as a failure through GameEnd(false).
        /// </summary>
        private IPromise SetupBackButton()
        {
            var menu = MenuType.BaseMenu;
            return BackButton.Initialize(menu, Entity.Scene.GameObject.transform).Then(() =>
            {
                BackButton.BackButtonSelected += OnPause;

                BackButton.CancelButtonSelected += OnResumeCancelButton;
                BackButton.NoButtonSelected += OnResumeNoButton;
                BackButton.YesButtonSelected += OnCancelYesButton;
            });
        }

        private void OnCancelYesButton()
        {
            GameEnd(false);
        }

        /// <summary>
        /// Disables only the animators that are currently enabled and remembers them, then pauses
        /// audio, the world controller if it already exists, game coroutines and every DOTween
        /// tween. It clears _autoPaused, so OnApplicationPause must set that flag after calling
        /// this.
        /// </summary>
        protected void OnPause()
        {
            // GetComponentsInChildren without arguments skips inactive objects, so animators on
            // hidden objects are neither paused nor resumed here.
            AnimatorsToPause = GetComponentsInChildren<Animator>().ToList();
            LearningAnalyticsService.LogPause(true);
            _isPaused = true;
            _autoPaused = false;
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
            WorldController?.Pause();
            GameCoroutineService.PauseAll();
            DOTween.PauseAll();
        }


        protected void OnResumeCancelButton()
        {
            ResumeFunctions();
        }


        protected void OnResumeNoButton()
        {
            ResumeFunctions();
        }

        /// <summary>
        /// Reverses OnPause across the same systems and clears both pause flags. The null check on
        /// WorldController matches OnPause, so a pause made before the controller exists can still
        /// be undone.
        /// </summary>
        private void ResumeFunctions()
        {
            LearningAnalyticsService.LogPause(false);
            _isPaused = false;
            _autoPaused = false;

            // Re-enables exactly the animators OnPause switched off, then empties the list so a
            // second resume leaves them alone.
            foreach (var animator in _animatorsToResume) animator.enabled = true;
            _animatorsToResume.Clear();

            GameAudioService.ResumeAll();
            WorldController?.Resume();
            GameCoroutineService.ResumeAll();
            DOTween.PlayAll();
        }


        /// <summary>
        /// Must run before ApplyBaseLightSettings; otherwise the saved values would be the
        /// overrides, and Dispose could not restore the scene's earlier ambient settings.
        /// </summary>
        private IPromise SavePreviousLightingSettings()
        {
            _prevAmbientMode = RenderSettings.ambientMode;
            _prevAmbientColor = RenderSettings.ambientLight;
            return Promise.Resolved();
        }

        private void SetAmbientLighting(Color lightColor,
            AmbientMode ambientMode = AmbientMode.Flat)
        {
            RenderSettings.ambientLight = lightColor;
            RenderSettings.ambientMode = ambientMode;
        }

        /// <summary>
        /// Expects a hex string without the leading '#', such as "FF8800". If parsing fails it logs
        /// an error but still calls the other overload with the value TryParseHtmlString produced.
        /// </summary>
        protected void SetAmbientLighting(string colorHex,
            AmbientMode ambientMode = AmbientMode.Flat)
        {
            Color lightColor;
            if (!ColorUtility.TryParseHtmlString("#" + colorHex, out lightColor))
                Debug.LogError("Failed to parse hex color: " + colorHex);

            SetAmbientLighting(lightColor, ambientMode);
        }

        /// <summary>
        /// Restores the ambient mode and colour captured by SavePreviousLightingSettings.
        /// </summary>
        private void ResetLighting()
        {
            RenderSettings.ambientMode = _prevAmbientMode;
            RenderSettings.ambientLight = _prevAmbientColor;
        }

        /// <summary>
        /// Forces flat black ambient light with zero ambient and reflection intensity and no custom
        /// reflection. Subclasses can tint it afterwards through SetAmbientLighting.
        /// </summary>
        private IPromise ApplyBaseLightSettings()
        {
            RenderSettings.customReflection = null;
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = Color.black;
            RenderSettings.ambientIntensity = 0f;
            RenderSettings.reflectionIntensity = 0f;
            return Promise.Resolved();
        }

        /// <summary>
        /// Reached in the setup chain only after the level intro sequence resolves.
        /// </summary>
        protected IPromise HideLoadingScreen()
        {
            _loadingScreenService.ShowScreen(false);
            return Promise.Resolved();
        }

        /// <summary>
        /// Loads and stores the world data before SetupWorldController, which passes it to the
        /// world controller's Setup.
        /// </summary>
        private IPromise SetupWorldData()
        {
            return ContentLoadingService
                .LoadAndDeserializeJson<GameWorldData>(ContentSet, Settings.GameWorldDataName)
                .Chain(SetGameWorldData);
        }

        private IPromise SetGameWorldData(GameWorldData worldData)
        {
            GameWorldData = worldData;
            return Promise.Resolved();
        }

        /// <summary>
        /// Resolves the controller from the container and passes it these settings. The 'as' cast
        /// leaves WorldController.Settings null when TData is not a BasicGameplaySettings. Input
        /// events are hooked only after the controller's Setup resolves, and Dispose unhooks the
        /// same five handlers.
        /// </summary>
        protected virtual IPromise SetupWorldController()
        {
            WorldController = Container.Resolve<IGameWorldController>();
            WorldController.Settings = Settings as BasicGameplaySettings;

            return PromiseUtilities.Sequence(
                () => WorldController.Setup(transform, GameWorldData, Entity.Scene, ContentSet,
                    Settings.ColorsBlacklist),
                () =>
                {
                    WorldController.HomeButtonClicked += OnHomeButtonClicked;
                    WorldController.DoneButtonClicked += OnDoneButtonClicked;
                    WorldController.LeverClicked += OnLeverClicked;
                    WorldController.LeverDragged += OnLeverDragged;
                    WorldController.BlurtDragged += OnBlurtDragged;
                    return Promise.Resolved();
                }
            );
        }

        /// <summary>
        /// Caches each named sound bank payload and starts its load, then waits for all loads
        /// together. A missing name logs a fatal message and fails the setup chain at once, while
        /// loads already started for earlier names keep running. If both keys "A" and "B" are
        /// found, two load promises are combined; with no keys the step resolves immediately.
        /// </summary>
        private IPromise SetupSounds()
        {
            var soundBankKeys = Settings.SoundBankKeys;
            var soundBankLoadPromises = new List<IPromise>();

            foreach (var bankName in soundBankKeys)
            {
                var bankPayload = ContentSet.FindByName(bankName);
                if (bankPayload == null)
                {
                    var message = "Could not find soundbank payload with name: " + bankName;
                    LogService.Fatal(message);
                    return Promise.Failed(new Exception(message));
                }

                GameSoundBankLocator.CacheContentItem(bankName, bankPayload);
                soundBankLoadPromises.Add(GameSoundBankLocator.LoadBank(bankName));
            }

            if (soundBankLoadPromises.Count == 0) return Promise.Resolved();

            return PromiseUtilities.All(soundBankLoadPromises);
        }

        private IPromise SetupLevelData()
        {
            return ContentLoadingService.LoadAndDeserializeJson<LevelDataPayload>(ContentSet,
                Settings.LevelDataName).Chain(_gameDataService.SetLevelData);
        }

        /// <summary>
        /// Halves the helping hand's scale offset on each axis and shares the service with the
        /// world controller, so it must run after SetupWorldController.
        /// </summary>
        private IPromise SetupHelpingHand()
        {
            _helpingHandService.SetScaleOffset(new Vector3(0.5f, 0.5f, 0.5f));
            WorldController.HelpingHand = _helpingHandService;
            return Promise.Resolved();
        }


        /// <summary>
        /// Injects the service's dependencies before calling its Setup, and only then hands it the
        /// world controller.
        /// </summary>
        protected virtual IPromise SetupInactivityService()
        {
            _injector.Inject(GameInactivityService);
            GameInactivityService.Setup();
            GameInactivityService.WorldController = WorldController;

            return Promise.Resolved();
        }

        protected IPromise ResetPlayerData()
        {
            PlayerDataService.ResetForLevel();
            return Promise.Resolved();
        }

        /// <summary>
        /// Both this and ResetPlayerData call PlayerDataService.ResetForLevel. This one is virtual,
        /// so a subclass can add its own per-level reset.
        /// </summary>
        protected virtual IPromise ResetForLevel()
        {
            PlayerDataService.ResetForLevel();

            return Promise.Resolved();
        }

        /// <summary>
        /// When PlayerDataService reports no further round, it starts the level outro as a
        /// coroutine tagged "ST_Outro", which Dispose kills. Success there means the pinball
        /// machine's sun rays reached their maximum, and it resolves at once without waiting for
        /// the outro. Otherwise it resets the round state and chains the round intro.
        /// </summary>
        protected IPromise TryStartNextRound()
        {
            if (!PlayerDataService.TryProceedToNextRound())
            {
                var allTheWayUp = WorldController.PinballMachine.SunRaysAtMax();
                GameCoroutineService.Run(LevelOutroSequence(allTheWayUp), "ST_Outro");
                return Promise.Resolved();
            }

            return ResetForRound()
                .Chain(PlayRoundIntroSequence);
        }

        /// <summary>
        /// Clears per-round player data and score, so ScoreService must already be set by the
        /// subclass.
        /// </summary>
        protected virtual IPromise ResetForRound()
        {
            PlayerDataService.ResetForRound();
            ScoreService.ResetForRound();
            return Promise.Resolved();
        }

        /// <summary>
        /// Runs inside the setup chain. The loading screen stays up and the first round does not
        /// start until this promise resolves.
        /// </summary>
        protected abstract IPromise PlayLevelIntroSequence();

        protected abstract IPromise PlayLevelOutroSequence(bool isSuccess);

        /// <summary>
        /// Run as a coroutine by TryStartNextRound, which passes whether the sun rays reached their
        /// maximum as isSuccess.
        /// </summary>
        protected abstract IEnumerator<float> LevelOutroSequence(bool isSuccess);

        /// <summary>
        /// Chained after ResetForRound for each round that TryStartNextRound starts.
        /// </summary>
        protected abstract IPromise PlayRoundIntroSequence();

        protected abstract IPromise PlayQuestionSequence();

        /// <summary>
        /// Ends the game as a failure, the same result as confirming Yes on the back-button menu.
        /// </summary>
        private void OnHomeButtonClicked(object sender, ClickableEventArgs args)
        {
            GameEnd(false);
        }

        /// <summary>
        /// Builds the end-activity payload from the score service, logs it as JSON, and reports the
        /// result and level score to analytics and the session service. It then disposes, so
        /// cleanup runs after the session has been told the game ended.
        /// </summary>
        protected void GameEnd(bool isSuccess)
        {
            var payload = new AdaptiveScoringDataPayload<SlimeTimeEndActivityDataPayload>(
                ScoreService.EndActivityData);
            Debug.Log("End Activity Request: " + _jsonService.Serialize(payload));


            var type = isSuccess ? GameEndType.Success : GameEndType.Failure;

            LearningAnalyticsService.LogEndActivity(type, ScoreService.LevelScore);

            _gameSessionService.EndGame(
                new GameEndedEventArgs(type),
                payload,
                ScoreService.LevelScore,
                false
            );
            Dispose();
            Debug.Log("Game is ending here");
        }

        /// <summary>
        /// These four input handlers are subscribed in SetupWorldController and unsubscribed in
        /// Dispose.
        /// </summary>
        protected abstract void OnDoneButtonClicked(object sender, ClickableEventArgs args);

        protected abstract void OnLeverClicked(object sender, ClickableEventArgs args);

        protected abstract void OnBlurtDragged(object sender, DraggableEventArgs args);

        protected abstract void OnLeverDragged(object sender, DraggableEventArgs args);

        /// <summary>
        /// Only forwards focus changes to analytics; it does not pause the game.
        /// </summary>
        protected void OnApplicationFocus(bool focus)
        {
            LearningAnalyticsService.LogFocus(focus);
        }


        /// <summary>
        /// When pausing, a game already paused from the back button is left alone and _autoPaused
        /// stays false, so coming back to the application does not close that menu pause. Otherwise
        /// it pauses and marks the pause as automatic after OnPause has cleared the flag. On
        /// return, only an automatic pause is resumed.
        /// </summary>
        protected void OnApplicationPause(bool isPausing)
        {
            if (isPausing)
            {
                if (!_isPaused)
                {
                    OnPause();
                    _autoPaused = true;
                }

                return;
            }

            if (_autoPaused) ResumeFunctions();
        }

        /// <summary>
        /// Dereferences WorldController, so it must not run before SetupWorldController. It
        /// disposes the pinball machine, unhooks the handlers attached in SetupWorldController,
        /// kills coroutine groups by tag and restores the saved lighting last. A coroutine started
        /// under a tag not listed here is not stopped by this method.
        /// </summary>
        public virtual void Dispose()
        {
            //cleanup on game ending:
            WorldController.PinballMachine.Dispose();

            WorldController.HomeButtonClicked -= OnHomeButtonClicked;

            WorldController.DoneButtonClicked -= OnDoneButtonClicked;
            WorldController.LeverClicked -= OnLeverClicked;
            WorldController.LeverDragged -= OnLeverDragged;
            WorldController.BlurtDragged -= OnBlurtDragged;

            // The core game tag comes from the world controller's settings. The other tags are
            // fixed strings that must match the ones passed to GameCoroutineService.Run, such as
            // "ST_Outro" in TryStartNextRound.
            GameCoroutineService.KillAll(WorldController.Settings.CoreGameCoroutineTag);
            GameCoroutineService.KillAll("SlimeTimeWA1Sequence");
            GameCoroutineService.KillAll("SlimeTimeWA2Sequence");
            GameCoroutineService.KillAll("SlimeTime_DelayedSound");
            GameCoroutineService.KillAll("ST_BlurtMovementSFX");

            GameCoroutineService.KillAll("HelpingHandFollow");
            GameCoroutineService.KillAll("ST_HH_Tutorial");
            GameCoroutineService.KillAll("ST_Outro");

            GameCoroutineService.KillAll("SlimeTimeBlurtJump");

            GameCoroutineService.KillAll("ST_LightAttract");
            GameCoroutineService.KillAll("ST_DelayedFlipperAttract");
            GameCoroutineService.KillAll("ST_AutoPlay");
            GameCoroutineService.KillAll("ST_DelayedBlurtAttract");
            GameCoroutineService.KillAll("ST_Part1Interupt");


            GameCoroutineService.KillAll("ST_AddSunRay");
            GameCoroutineService.KillAll("ST_DunkSplash");
            GameCoroutineService.KillAll("ST_SlimeGush");
            GameCoroutineService.KillAll("ST_SlimeSplash");
            GameCoroutineService.KillAll("ST_SlimeDetach");
            GameCoroutineService.KillAll("ST_SlimeEffects");
            GameCoroutineService.KillAll("ST_LightAttractFlash");
            GameCoroutineService.KillAll("ST_BlurtGroupLookAt");

            GameCoroutineService.KillAll("OutroVO");

            GameCoroutineService.KillAll("IntroVO");
            GameCoroutineService.KillAll("ST_Onset");

            GameCoroutineService.KillAll("ST_IP_AttractWiggle");

            GameCoroutineService.KillAll("ST_OutroFailedLightShow");
            GameCoroutineService.KillAll("BlurtStackSFX");

            ResetLighting();
        }
    }
}
