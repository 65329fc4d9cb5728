/*
 * Abstract component that takes a reading-with-Nano level through loading, play and shutdown. Its
 * Setup runs a promise chain that loads world data, resolves and sets up the world controller,
 * loads sound banks, swaps lighting, hooks the back-button menu, helping hand and inactivity
 * prompts, resets player data, loads card sprites, and then calls the subclass's story, intro and
 * round hooks before the loading screen is hidden. Back-button handlers and Unity's pause and
 * focus callbacks share _isPaused and _autoPaused to decide when to freeze and resume play.
 * GameEnd logs the outcome, ends the session and disposes tagged coroutines.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameData;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld.Data;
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
using CYDAVIK.Mastery.Reading.Utilities;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using Promise = CYDAVIK.Promises.V1.Core.Promise;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    internal abstract class GameplayController<TData> : EntityComponent<TData> where TData : IGameplaySettings
    {
        #region Injects

        /// <summary>
        /// These members are assigned by the KrakenIoc container and must be in place before Setup,
        /// since the chain uses them immediately.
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
        /// Assigned from the scene payload's first content set when the chain starts; all content
        /// loads read from it.
        /// </summary>
        protected IContentSetPayload ContentSet { get; private set; }
        #endregion

        #region Properties
        
        protected GameWorldData GameWorldData { get; private set; }
        protected IGameWorldController WorldController { get; private set; }
        #endregion

        /// <summary>
        /// Store Time.time at the moment of an app pause or focus loss; zeroed after the matching
        /// duration event is sent.
        /// </summary>
        private float _backgroundTime;
        private float _pauseTime;
        private AmbientMode _prevAmbientMode;
        private Color _prevAmbientColor;
        /// <summary>
        /// _autoPaused marks a pause started by OnApplicationPause, so the app's return resumes it,
        /// while a pause from the back button waits for the menu.
        /// </summary>
        private bool _isPaused = false;
        private bool _autoPaused = false;
        
        protected List<Animator> AnimatorsToPause = new List<Animator>();
        /// <summary>
        /// Records just the animators that OnPause turned off, so resume does not switch on
        /// animators that were disabled beforehand.
        /// </summary>
        private List<Animator> _animatorsToResume = new List<Animator>();

        /// <summary>
        /// The setup chain is started but not awaited; this method returns while loading continues.
        /// </summary>
        public override void Setup(TData entityComponentSettings)
        {
            base.Setup(entityComponentSettings);
            SetupAsync();
        }

        private IPromise SetupAsync()
        {
            // Requires at least one content set in the scene payload.
            ContentSet = Entity.Scene.ScenePayload.ContentSets[0];

            // Steps depend on their order: world data feeds the controller, the controller must
            // exist before the helping hand and card sprites are attached, lighting is saved
            // before being changed and the base reset precedes the ambient colour, and the loading
            // screen is hidden only after the round start.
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
        /// Needs WorldController.ProjectorController, so it has to follow SetupWorldController.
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
        /// Resolves IGameWorldController and runs its Setup with this transform, world data, scene,
        /// content set, colour blacklist and settings. Because WorldController can only be assigned
        /// here, overrides must call this base.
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
        /// For each key it caches a runtime asset-bundle item with id key-SoundBank, e.g. Music
        /// gives Music-SoundBank, then requests that bank's load. All loads proceed in parallel and
        /// are joined with promises.All; an empty key list logs and resolves immediately.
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
        /// Applies a 0.6 scale offset on every axis and shares the service with the world
        /// controller so pause and resume can reach it.
        /// </summary>
        private IPromise SetupHelpingHand()
        {
            _helpingHandService.SetScaleOffset(new Vector3(0.6f, .6f, .6f));

            WorldController.HelpingHand = _helpingHandService;

            return Promise.Resolved();
        }

        /// <summary>
        /// Adds three prompts at 10, 20 and 30 that call OnInactiveThresholdReached, only the last
        /// with the flag true, and cancels the timer straight away so later gameplay code decides
        /// when it starts.
        /// </summary>
        protected virtual IPromise SetupInactivityService()
        {
            InactivityService.AddPrompt(10, false,OnInactiveThresholdReached);
            InactivityService.AddPrompt(20, false,OnInactiveThresholdReached);
            InactivityService.AddPrompt(30, true,OnInactiveThresholdReached);

            InactivityService.CancelTimer();

            return Promise.Resolved();
        }

        private IPromise SetupBackButton()
        {
            // Subscriptions happen once Initialize resolves: back pauses, cancel and no resume.
            // The yes lambda is anonymous, so it cannot be unsubscribed by reference.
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
        /// Turns off and records each enabled child animator, then pauses audio, coroutines, all
        /// DOTween tweens and the helping hand. It clears _autoPaused, so the caller sets that flag
        /// afterwards.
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
            
            // Covers a pause arriving before the world controller or helping hand is assigned.
            if(WorldController != null && WorldController.HelpingHand != null)
            {
                WorldController.HelpingHand.Pause();
            }
        }
        
        /// <summary>
        /// Turns back on only the recorded animators; DOTween.PlayAll plays every paused tween,
        /// including ones this component did not pause.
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

        protected IPromise HandleAmbientLighting()
        {
            // Replaces the black ambient colour set by ApplyBaseLightSettings.
            SetAmbientLighting("E2E2E2", AmbientMode.Flat);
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
        /// Starts a round when player data allows one, resetting round state before its intro;
        /// otherwise plays the outro with isSuccess false.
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
        /// Fills the end payload with the activity id, logs it as JSON, records analytics, ends the
        /// session and only afterwards kills tagged coroutines through Dispose.
        /// </summary>
        protected void GameEnd(GameEndedEventArgs quitArgs)
        {
            ReadingWithNanoEndActivityDataPayload endActivityPayload = new ReadingWithNanoEndActivityDataPayload(quitArgs.EndType);
            endActivityPayload.ActivityId = Entity.Scene.Game.GameInfo.GameActivityId.ToString();

            Debug.Log("End Activity Request: " + _jsonService.Serialize(endActivityPayload));
            
            LearningAnalyticsService.LogEndActivity(quitArgs.EndType, null);
            _gameSessionService.EndGame(quitArgs, endActivityPayload, null);
            
            Dispose();
            
            Debug.Log("Game is ending here");
        }
        
        /// <summary>
        /// On unpause the elapsed time is sent in milliseconds, e.g. paused at 8.0 and resumed at
        /// 10.5 gives 2500; with no earlier pause, _pauseTime is 0 and the whole Time.time is
        /// reported.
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
            // Pauses automatically only if nothing paused the game first, and resumes on return
            // only that automatic pause, leaving a player-opened pause menu up.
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
        /// Sends analytics only; the return event's duration is truncated to whole milliseconds,
        /// e.g. lost at 20.0 and regained at 20.25 gives 250.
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
        /// Prepends # to the bare hex digits; on parse failure it logs an error and still applies
        /// the colour left in color.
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
        /// Puts back only the saved mode and colour; reflection and intensities keep the values set
        /// by ApplyBaseLightSettings.
        /// </summary>
        private void ResetLighting()
        {
            RenderSettings.ambientMode = _prevAmbientMode;
            RenderSettings.ambientLight = _prevAmbientColor;
        }
        
        /// <summary>
        /// Clears custom reflection, forces flat black ambient light and zeroes both intensities as
        /// a known starting point.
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
        /// Virtual; overrides should call this base so both tagged coroutine groups are still
        /// killed.
        /// </summary>
        public virtual void Dispose()
        {
            _coroutineService.KillAll("ReadingWithNanoCoreCoroutine");
            _coroutineService.KillAll("HelpingHandFollow"); 
        }
    }
}
