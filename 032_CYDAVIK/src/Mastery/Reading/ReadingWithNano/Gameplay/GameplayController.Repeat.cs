/*
 * Abstract base component that runs a reading-with-Nano level from content loading to game end.
 * Setup passes a fixed list of promise steps to PromiseUtilities.Sequence: load world JSON, build
 * the world controller, load sound banks, replace scene lighting, wire the back-button menu,
 * helping hand and inactivity prompts, reset player data, load card sprites, then run the abstract
 * story, intro and round hooks before hiding the loading screen. Subclasses supply those hooks.
 * The back-button handlers and Unity's OnApplicationPause share pause state through _isPaused and
 * _autoPaused, and GameEnd reports the result, ends the session and kills tagged coroutines.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Settings;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.Gameplay;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Data;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Enums;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameData;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld.Data;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.PlayerData;
using CYDAVIK.Mastery.Reading.ReadingWithNano.ScriptableDictionaries;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Gameplay;
using CYDAVIK.Mastery.Reading.GameSdk.V1;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Extensions;
using CYDAVIK.Mastery.Reading.ReadingWithNano.PlayerData;
using CYDAVIK.Mastery.Reading.Utilities;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using Promise = CYDAVIK.Promises.V1.Core.Promise;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Settings;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay;
using UnityEngine.Diagnostics;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    internal abstract class GameplayController<TData> : EntityComponent<TData> where TData : IGameplaySettings
    {
        #region Injects

        /// <summary>
        /// Members marked Inject are filled by the KrakenIoc container; the setup chain uses them
        /// as soon as Setup runs.
        /// </summary>
        [Inject]
        private IGameSessionService _gameSessionService;

        [Inject]
        private IGameDataService _gameDataService;

        [Inject]
        private ILoadingScreenService _loadingScreenService;
        
        [Inject]
        protected IReadingActivityService ReadingActivityService;
        
        [Inject]
        protected IJsonService _jsonService;

        [Inject]
        private IHelpingHandService _helpingHandService;

        [Inject]
        protected ITileFactory _tileFactory;

        [Inject]
        protected IInjector _injector;

        [Inject]
        private IShadowFactory _shadowFactory;

        [Inject]
        // ReSharper disable once Unity.IncorrectMemberInject
        protected IContainer Container { get; private set; }

        [Inject]
        protected IPlayerDataService PlayerDataService { get; private set; }

        [Inject]
        protected IContentLoadingService ContentLoadingService { get; private set; }

        [Inject]
        protected IGameSoundBankLocator GameSoundBankLocator { get; private set; }

        [Inject]
        protected IGameAudioService GameAudioService { get; private set; }

        [Inject]
        protected IInactivityService InactivityService { get; private set; }

        [Inject]
        protected IWaitPromiseService WaitPromiseService { get; private set; }

        [Inject]
        protected IGameCoroutineService _coroutineService { get; private set; }
        
        [Inject]
        protected IBackButtonService BackButton { get; private set; }
        
        [Inject]
        protected ILearningAnalyticsService LearningAnalyticsService { get; private set; }
        
        /// <summary>
        /// Set at the start of SetupAsync to the scene's first content set; every content load here
        /// reads from it.
        /// </summary>
        protected IContentSetPayload ContentSet { get; private set; }
        #endregion

        #region Properties
        
        protected GameWorldData GameWorldData { get; private set; }
        protected IGameWorldController WorldController { get; private set; }
        #endregion

        /// <summary>
        /// Each holds Time.time captured when the app is paused or loses focus, and is reset to 0
        /// once the matching duration event is logged.
        /// </summary>
        private float _backgroundTime;
        private float _pauseTime;
        private AmbientMode _prevAmbientMode;
        private Color _prevAmbientColor;
        /// <summary>
        /// _isPaused is true from OnPause until OnResume; _autoPaused is true only when
        /// OnApplicationPause caused the pause, so only that kind of pause is lifted automatically.
        /// </summary>
        private bool _isPaused = false;
        private bool _autoPaused = false;
        
        protected List<Animator> AnimatorsToPause = new List<Animator>();
        /// <summary>
        /// Holds only the animators OnPause itself disabled, so OnResume leaves animators that were
        /// already off alone.
        /// </summary>
        private List<Animator> _animatorsToResume = new List<Animator>();

        /// <summary>
        /// Starts the async chain without waiting on its promise, so Setup returns while content is
        /// still loading.
        /// </summary>
        public override void Setup(TData entityComponentSettings)
        {
            base.Setup(entityComponentSettings);
            SetupAsync();
        }

        private IPromise SetupAsync()
        {
            // Assumes the scene payload holds at least one content set.
            ContentSet = Entity.Scene.ScenePayload.ContentSets[0];

            // The order carries dependencies: world data before the controller that receives it,
            // the controller before the helping hand and card sprites attached to it, saving
            // lighting before overwriting it, base lighting before the ambient override, and the
            // round start before the loading screen is hidden.
            return PromiseUtilities.Sequence
                (
                    SetupWorldData,
                    SetupWorldController,
                    SetupSounds,
                    SavePreviousLightingSettings,
                    ApplyBaseLightSettings,
                    HandleAmbientLighting,
                    SetupBackButton,
                    SetupHelpingHand,
                    SetupInactivityService,
                    ResetForLevel,
                    SetupCardSprites,
                    SetupStory,
                    PlayLevelIntroSequence,
                    TryStartNextRound,
                    HideLoadingScreen
                );
        }
        
        private IPromise SetupWorldData() =>
            ContentLoadingService.LoadAndDeserializeJson<GameWorldData>(ContentSet, Settings.GameWorldDataName)
                .Chain(SetGameWorldData);

        /// <summary>
        /// Dereferences WorldController.ProjectorController, which is why it runs after
        /// SetupWorldController.
        /// </summary>
        private IPromise SetupCardSprites() =>
            ContentLoadingService.LoadContentItem<SpriteDictionary>(ContentSet, Settings.CardSpritesDictionaryName)
                .Chain(WorldController.ProjectorController.SetSprites);

        private IPromise SetGameWorldData(GameWorldData worldData)
        {
            GameWorldData = worldData;

            return Promise.Resolved();
        }

        /// <summary>
        /// Resolves the controller from the container and sets it up with this transform, world
        /// data, scene, content set, colour blacklist and full settings. WorldController has a
        /// private setter and later steps dereference it, so an override must call this base.
        /// </summary>
        protected virtual IPromise SetupWorldController()
        {
            WorldController = Container.Resolve<IGameWorldController>();

            return PromiseUtilities.Sequence
            (
                () => { return WorldController.Setup(transform, GameWorldData, Entity.Scene, ContentSet, Settings.ColorsBlacklist, Settings); },
                () => { return Promise.Resolved(); }
            );
        }

        /// <summary>
        /// Registers one asset-bundle content item per key, with the id being the key plus
        /// -SoundBank, e.g. Intro becomes Intro-SoundBank, before asking the locator to load that
        /// bank. The loads run together and the step resolves through promises.All; with no keys it
        /// logs and resolves at once.
        /// </summary>
        private IPromise SetupSounds()
        {
            List<IPromise> promises = new();

            foreach (var soundBankKey in Settings.SoundBankKeys)
            {
                var key = $"{soundBankKey}-SoundBank";
                IContentItemPayload soundBankContentItemPayload = new RuntimeContentItemPayload(key, key, soundBankKey, "AssetBundle");
                GameSoundBankLocator.CacheContentItem(soundBankKey, soundBankContentItemPayload);
                
                promises.Add(GameSoundBankLocator.LoadBank(soundBankKey));
            }

            if (promises.Count == 0)
            {
                Debug.Log("no sound banks to load");

                return Promise.Resolved();
            }
                
            return promises.All();
        }
        
        private IPromise SetupPhonemeBlendValues() => ContentLoadingService
            .LoadAndDeserializeJson<PhonemeBlendDataPayload>(ContentSet, Settings.PhonemeBlendValuesDataName)
            .Chain(_gameDataService.SetPhonemeBlendValues);

        /// <summary>
        /// Scales the hand by 0.6 on each axis and gives the same service to the world controller,
        /// where OnPause and OnResume reach it.
        /// </summary>
        private IPromise SetupHelpingHand()
        {
            _helpingHandService.SetScaleOffset(new Vector3(0.6f, .6f, .6f));

            WorldController.HelpingHand = _helpingHandService;

            return Promise.Resolved();
        }

        /// <summary>
        /// Registers prompts at 10, 20 and 30, all calling OnInactiveThresholdReached, with the
        /// flag true only for the last, then cancels the timer, leaving it to gameplay code to
        /// start.
        /// </summary>
        protected virtual IPromise SetupInactivityService()
        {
            InactivityService.AddPrompt(10, false,OnInactiveThresholdReached);
            InactivityService.AddPrompt(20, false,OnInactiveThresholdReached);
            InactivityService.AddPrompt(30, true,OnInactiveThresholdReached);

            InactivityService.CancelTimer();

            return Promise.Resolved();
        }

        /// <summary>
        /// Handlers are attached only once Initialize resolves: back pauses, cancel and no resume.
        /// The yes handler is an anonymous lambda, so it cannot be removed by reference.
        /// </summary>
        private IPromise SetupBackButton()
        {
            return BackButton.Initialize(MenuType.Simple, Entity.Scene.GameObject.transform).Then(() =>
            {
                BackButton.BackButtonSelected += OnPause;
                BackButton.CancelButtonSelected += OnResume;
                BackButton.NoButtonSelected += OnResume;
                BackButton.YesButtonSelected += () =>
                {
                    //ENDS THE GAME... 09-04-2024 
                    GameEnd(new GameEndedEventArgs(GameEndType.Canceled));
                };
            });
        }
        
        /// <summary>
        /// Disables and records each enabled child animator, then pauses audio, coroutines, every
        /// DOTween tween globally and the helping hand. It resets _autoPaused, so
        /// OnApplicationPause sets that flag after calling here.
        /// </summary>
        protected void OnPause()
        {
            AnimatorsToPause = GetComponentsInChildren<Animator>().ToList<Animator>();
            
            LearningAnalyticsService.LogPause(true);
            
            _isPaused = true;
            _autoPaused = false;

            _animatorsToResume.Clear();

            foreach (Animator animator in AnimatorsToPause)
            {
                if(animator.enabled)
                {
                    animator.enabled = false;
                    _animatorsToResume.Add(animator);
                }
            }
            
            GameAudioService.PauseAll();
            _coroutineService.PauseAll();

            DOTween.PauseAll();
            
            // Guards a pause that arrives before the world controller or helping hand is set.
            if(WorldController != null && WorldController.HelpingHand != null)
            {
                WorldController.HelpingHand.Pause();
            }
        }
        
        /// <summary>
        /// Re-enables only the recorded animators and clears the list; DOTween.PlayAll restarts
        /// every paused tween, not only those this component paused.
        /// </summary>
        protected void OnResume()
        {
            LearningAnalyticsService.LogPause(false);
            
            _isPaused = false;
            _autoPaused = false;

            foreach (Animator animator in _animatorsToResume)
            {
                animator.enabled = true;
            }

            _animatorsToResume.Clear();

            GameAudioService.ResumeAll();
            _coroutineService.ResumeAll();
            
            DOTween.PlayAll();

            if(WorldController != null && WorldController.HelpingHand != null)
            {
                WorldController.HelpingHand.Resume();
            }
        }

        /// <summary>
        /// Overrides the black ambient colour from ApplyBaseLightSettings, keeping flat mode.
        /// </summary>
        protected IPromise HandleAmbientLighting()
        {
            SetAmbientLighting("E2E2E2");
            return Promise.Resolved();
        }
        
        protected IPromise HideLoadingScreen()
        {
            _loadingScreenService.ShowScreen(false);
            return Promise.Resolved();
        }

        protected virtual IPromise ResetForLevel()
        {
            PlayerDataService.ResetForLevel();

            return Promise.Resolved();
        }

        /// <summary>
        /// If player data allows another round, resets round state and plays its intro; otherwise
        /// plays the outro with isSuccess false.
        /// </summary>
        protected IPromise TryStartNextRound()
        {
            return PlayerDataService.TryProceedToNextRound() ?
                ResetForRound().Chain(PlayRoundIntroSequence) :
                PlayLevelOutroSequence(false);
        }

        protected virtual IPromise ResetForRound()
        {
            PlayerDataService.ResetForRound();

            return Promise.Resolved();
        }

        protected abstract IPromise OnInactiveThresholdReached();
        protected abstract IPromise PlayLevelIntroSequence();
        protected abstract IPromise PlayLevelOutroSequence(bool isSuccess);
        
        protected abstract IPromise SetupStory();
        
        protected abstract IPromise PlayRoundIntroSequence();
        protected abstract IPromise PlayQuestionSequence();

        /// <summary>
        /// Builds the end payload with the game's activity id, logs it as JSON, records the end
        /// type, ends the session, and only then calls Dispose to kill tagged coroutines.
        /// </summary>
        protected void GameEnd(GameEndedEventArgs quitArgs)
        {
            ReadingWithNanoEndActivityDataPayload endActivityPayload = new ReadingWithNanoEndActivityDataPayload(quitArgs.EndType);
            endActivityPayload.ActivityId = Entity.Scene.Game.GameInfo.GameActivityId.ToString();

            Debug.Log("End Activity Request: " + _jsonService.Serialize(endActivityPayload));
            
            LearningAnalyticsService.LogEndActivity(quitArgs.EndType);
            _gameSessionService.EndGame(quitArgs, endActivityPayload);
            
            Dispose();
            
            Debug.Log("Game is ending here");
        }
        
        /// <summary>
        /// Unpause logs elapsed time in milliseconds: paused at Time.time 12.5 and resumed at 15.0
        /// gives 2500. An unpause without a prior pause finds _pauseTime at 0 and reports the whole
        /// Time.time.
        /// </summary>
        protected void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                _pauseTime = Time.time;
                ActivityPauseEvent pauseEvent = new ActivityPauseEvent();
                LearningAnalyticsService.AddAnalyticsEvent(pauseEvent);
            }
            else
            {
                ActivityUnpauseEvent unpauseEvent =
                    new ActivityUnpauseEvent(((Time.time - _pauseTime) *1000));
                LearningAnalyticsService.AddAnalyticsEvent(unpauseEvent);
                _pauseTime = 0;
            }
            // Auto-pauses only when not already paused, and on return resumes only an auto-pause,
            // so a pause menu the player opened stays open.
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
        /// <summary>
        /// Logs only; the return event carries time away truncated to whole milliseconds, e.g. lost
        /// at 40.0 and regained at 40.5 gives 500.
        /// </summary>
        protected void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                ResumeFromBackgroundEvent backgroundEvent = new ResumeFromBackgroundEvent((long)((Time.time - _backgroundTime) * 1000));
                LearningAnalyticsService.AddAnalyticsEvent(backgroundEvent);
                _backgroundTime = 0;
            }
            else
            {
                _backgroundTime = Time.time;
                GoToBackgroundEvent backgroundEvent = new GoToBackgroundEvent();
                LearningAnalyticsService.AddAnalyticsEvent(backgroundEvent);
            }
        }

        private IPromise SavePreviousLightingSettings()
        {
            _prevAmbientMode = RenderSettings.ambientMode;
            _prevAmbientColor = RenderSettings.ambientLight;
            
            return Promise.Resolved();
        }
        
        private void SetAmbientLighting(Color lightColor, AmbientMode ambientMode = AmbientMode.Flat)
        {
            RenderSettings.ambientLight = lightColor;
            RenderSettings.ambientMode = ambientMode;
        }
        
        /// <summary>
        /// Callers pass bare hex digits; a failed parse logs an error but still applies whatever
        /// colour the parse left in color.
        /// </summary>
        protected void SetAmbientLighting(string colorHex, AmbientMode ambientMode = AmbientMode.Flat)
        {
            var color = new Color();

            if (!ColorUtility.TryParseHtmlString("#" + colorHex, out color))
            {
                Debug.LogError("Failed to parse hex color: " + colorHex);
            }
            
            SetAmbientLighting(color, ambientMode);
        }
        
        /// <summary>
        /// Restores only mode and colour; intensities and reflection stay as ApplyBaseLightSettings
        /// left them.
        /// </summary>
        private void ResetLighting()
        {
            RenderSettings.ambientMode = _prevAmbientMode;
            RenderSettings.ambientLight = _prevAmbientColor;
        }
        
        /// <summary>
        /// Sets a known baseline of no custom reflection, flat black ambient light and zero
        /// intensities.
        /// </summary>
        private IPromise ApplyBaseLightSettings()
        {
            RenderSettings.customReflection = null;
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
            RenderSettings.ambientLight = Color.black;
            RenderSettings.ambientIntensity = 0;
            RenderSettings.reflectionIntensity = 0;

            return Promise.Resolved();
        }

        /// <summary>
        /// Virtual; an override should call this base so both tagged coroutine groups still stop.
        /// </summary>
        public virtual void Dispose()
        {
            _coroutineService.KillAll("ReadingWithNanoCoreCoroutine");
            _coroutineService.KillAll("HelpingHandFollow"); 
        }
    }
}
