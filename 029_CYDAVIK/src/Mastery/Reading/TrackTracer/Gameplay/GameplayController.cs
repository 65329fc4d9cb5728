/*
 * Runs one tracing activity from load to exit as a Unity component whose setup is a single ordered
 * promise chain. The chain loads world and level data, builds the world controller and helping
 * hand, loads audio, starts the server session and lighting, wires the back button, locates the
 * paint canvas, then hides the loading screen and starts the intro and first round. Menu pause and
 * app-level pause share one pause path over animators, audio, coroutines and tweens. Inactivity
 * prompts choose narration from the canvas trace state. Ending or disposing kills tagged
 * coroutines, unhooks the home button and restores the scene's earlier ambient lighting.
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
using CYDAVIK.LogServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.HelpingHand;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.TrackTracer.GameData;
using CYDAVIK.Mastery.Reading.TrackTracer.GameWorld;
using CYDAVIK.Mastery.Reading.TrackTracer.GameWorld.Data;
using CYDAVIK.Mastery.Reading.TrackTracer.PlayerData;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using CYDAVIK.CoroutineServices.V1.External;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

namespace CYDAVIK.Mastery.Reading.TrackTracer.Gameplay
{
    /// <summary>
    /// Subclasses supply the level and round intro, outro and question sequences, and may widen the
    /// reset and inactivity hooks.
    /// </summary>
    internal abstract class GameplayController<TData> :
        EntityComponent<TData>
        where TData : IGameplaySettings
    {
        [Inject] private IGameSessionService _gameSessionService;
        [Inject] private IGameDataService _gameDataService;
        [Inject] private IContentFactory _contentFactory;
        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;
        [Inject] private IGameActivityService _gameActivityService;
        [Inject] protected IReadingActivityService ReadingActivityService;
        [Inject] protected IGameCoroutineService GameCoroutineService;
        [Inject] protected IJsonService _jsonService;
        [Inject] private ILoadingScreenService _loadingScreenService;
        [Inject] protected IInjector _injector;
        [Inject] private IHelpingHandService _helpingHandService;

        [Inject] protected IContainer Container { get; private set; }

        [Inject] protected IPlayerDataService PlayerDataService { get; private set; }

        [Inject] protected IContentLoadingService ContentLoadingService { get; private set; }
        [Inject] protected IGameSoundBankLocator GameSoundBankLocator { get; private set; }
        [Inject] protected IBackButtonService BackButton { get; private set; }
        [Inject] protected IGameAudioService GameAudioService { get; private set; }
        [Inject] protected IInactivityService InactivityService { get; private set; }
        [Inject] protected IWaitPromiseService WaitPromiseService { get; private set; }
        [Inject] protected ILearningAnalyticsService LearningAnalyticsService { get; private set; }
        protected IContentSetPayload ContentSet { get; private set; }
        protected GameWorldData GameWorldData { get; private set; }

        protected IGameWorldController WorldController { get; private set; }

        /// <summary>
        /// Located in the scene by SetupReferences; the helping hand and inactivity prompts read
        /// its painters, stroke count and trace state, so these are only usable after that setup
        /// step.
        /// </summary>
        public PaintCanvas PaintCanvasRef;

        /// <summary>
        /// Rebuilt from the child animators on every menu pause, so animators spawned after setup
        /// are also caught.
        /// </summary>
        protected List<Animator> AnimatorsToPause = new();
        /// <summary>
        /// Holds only the animators that OnPause switched off, so OnResume never enables an
        /// animator that was already disabled before the pause.
        /// </summary>
        private List<Animator> _animatorsToResume = new();

        /// <summary>
        /// Time.time when focus was lost; OnApplicationFocus(true) subtracts it to report how long
        /// the app sat in the background.
        /// </summary>
        private float _backgroundTime = 0;
        private float _pauseTime = 0; //used to track how long ago the game was paused
        private float _voDelay = 0.3f;

        // Lets track the previous ambient mode and lighting color, so we can revert our changes if there are any (from the previous game possibly having been rendered first)
        private AmbientMode _prevAmbientMode;
        private Color _prevAmbientColor;

        /// <summary>
        /// _isPaused marks any pause; _autoPaused marks a pause started by the OS rather than the
        /// back-button menu, so only that kind is lifted automatically.
        /// </summary>
        private bool _isPaused = false;
        private bool _autoPaused = false;

        public override void Setup(TData entityComponentSettings)
        {
            base.Setup(entityComponentSettings);
            // The returned promise is not awaited; each step below runs as the one before it
            // resolves.
            SetupAsync();
        }

        private IPromise SetupAsync()
        {
            // Only the first content set of the scene payload is used; every later content lookup
            // reads from it.
            ContentSet = Entity.Scene.ScenePayload.ContentSets[0];

            // The order matters beyond the two marked steps: SetupHelpingHand assigns onto
            // WorldController, lighting is saved before it is changed so Dispose can restore it,
            // and SetupReferences must precede TryStartNextRound, which calls into the paint
            // canvas.
            return new List<Func<IPromise>>()
            {
                SetupWorldData, //SetupWorldData MUST be first
                SetupWorldController, //SetupWorldData MUST be before this
                SetupHelpingHand,
                SetupAudioMixers,
                SetupSounds,
                StartGameSession,
                SetupLevelData,
                SetupPhonemeBlendValues,
                SetupBlurtAnimationValues,
                SavePreviousLightingSettings,
                ApplyBaseLightSettings,
                SetNewAmbientLightColor,
                SetupBackButton,
                SetupReferences,
                SetupInactivityService,
                ResetForLevel,
                HideLoadingScreen,
                PlayLevelIntroSequence,

                TryStartNextRound

            }.Sequence();
        }

        private IPromise SetupBackButton()
        {
            return BackButton.Initialize(MenuType.InApp, Entity.Scene.GameObject.transform)
                .Then(() =>
                {
                    // Back opens the menu and pauses; cancel or "no" resumes; "yes" logs an exit
                    // and ends the game the same way as the home button.
                    BackButton.BackButtonSelected += OnPause;
                    BackButton.CancelButtonSelected += OnResume;
                    BackButton.NoButtonSelected += OnResume;
                    BackButton.YesButtonSelected += () =>
                    {
                        LearningAnalyticsService.LogEndActivity(GameEndType.Exit, null);
                        GameEnd(new GameEndedEventArgs(GameEndType.Exit));
                    };
                });
        }

        protected void OnPause()
        {
            AnimatorsToPause = GetComponentsInChildren<Animator>().ToList();
            LearningAnalyticsService.LogPause(true);
            _isPaused = true;
            _autoPaused = false;
            //pause all animations
            _animatorsToResume.Clear();
            foreach (var animator in AnimatorsToPause)
            {
                // Disabling an Animator stops it from advancing, which freezes its pose until it
                // is re-enabled.
                if (animator.enabled)
                {
                    animator.enabled = false;
                    _animatorsToResume.Add(animator);
                }
            }

            //pause all sound
            GameAudioService.PauseAll();

            //pause core game coroutines
            GameCoroutineService.PauseAll();

            DOTween.PauseAll();

            // Both checks are needed because a pause can arrive before setup has created the world
            // controller or assigned its helping hand.
            if (WorldController != null && WorldController.HelpingHand != null)
            {
                WorldController.HelpingHand.Pause();
            }
        }

        protected void OnResume()
        {
            LearningAnalyticsService.LogPause(false);
            _isPaused = false;
            // Clears the auto flag so a later OS resume cannot resume a second time.
            _autoPaused = false;
            //resume all animations
            foreach (var animator in _animatorsToResume)
            {
                animator.enabled = true;
            }
            _animatorsToResume.Clear();

            //resume sound
            GameAudioService.ResumeAll();

            //resume core game coroutines
            GameCoroutineService.ResumeAll();

            DOTween.PlayAll();

            if (WorldController != null && WorldController.HelpingHand != null)
            {
                WorldController.HelpingHand.Resume();
            }
        }

        protected void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                _pauseTime = Time.time;

                // record the pause event as an analytic
                var pauseEventPayload = new ActivityPauseEvent();
                ReadingActivityService.AddAnalyticsEvent(pauseEventPayload);
            }
            else
            {
                // Example: paused at Time.time 12.5 and resumed at 14.0 gives (14.0 - 12.5) * 1000
                // = 1500 ms.
                var durationMs = (Time.time - _pauseTime) * 1000f;
                var unpauseEventPayload = new ActivityUnpauseEvent(durationMs);
                ReadingActivityService.AddAnalyticsEvent(unpauseEventPayload);
                _pauseTime = 0;
            }

            // An OS pause reuses the menu pause only if the game is not already paused;
            // _autoPaused is set after OnPause because OnPause clears it.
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
                // if the game is restored from the background, then we're going to record an analytic payload
                var durationMs = (long) ((Time.time - _backgroundTime) * 1000f);
                var backgroundEventPayload = new ResumeFromBackgroundEvent(durationMs);
                ReadingActivityService.AddAnalyticsEvent(backgroundEventPayload);
                _backgroundTime = 0;
            }
            else
            {
                _backgroundTime = Time.time;

                var backgroundEventPayload = new GoToBackgroundEvent();
                ReadingActivityService.AddAnalyticsEvent(backgroundEventPayload);
            }
        }

        private IPromise SetupWorldData()
        {
            // Chain hands the deserialized world data to SetGameWorldData; a load or parse failure
            // rejects the whole setup sequence.
            return ContentLoadingService.LoadAndDeserializeJson<GameWorldData>(ContentSet, Settings.GameWorldDataName)
                .Chain(SetGameWorldData);
        }

        private IPromise SetGameWorldData(GameWorldData worldData)
        {
            GameWorldData = worldData;

            return Promise.Resolved();
        }

        private IPromise SetupReferences()
        {
            PaintCanvasRef = FindObjectOfType<PaintCanvas>();
            Debug.Log("Paint Canvas Ref: " + PaintCanvasRef);

            Debug.Log("Injector: " + _injector);
            // The canvas is found at runtime rather than built by the container, so its
            // dependencies are injected by hand before it is used.
            _injector.Inject(PaintCanvasRef);
            PaintCanvasRef.SetupReferences(this as GameplayController<BasicGameplaySettings>);
            return Promise.Resolved();
        }

        protected virtual IPromise SetupWorldController()
        {
            // The world controller setup runs first; the home-button handler is attached only
            // after that setup resolves.
            WorldController = Container.Resolve<IGameWorldController>();

            return new List<Func<IPromise>>()
            {
                () =>
                {
                    return WorldController.Setup(transform, GameWorldData, Entity.Scene, ContentSet,
                        Settings.ColorsBlacklist);
                },
                () =>
                {
                    //Hook up to events and set up properties
                    WorldController.HomeButtonClicked += OnHomeButtonClicked;
                    return Promise.Resolved();
                },

            }.Sequence();
        }

        /// <summary>
        /// Binds one mixer to each output channel (item "AudioMixer-{channel}" of the shared
        /// "AudioMixers" bundle); a sound plays only on a channel that has its mixer.
        /// </summary>
        private IPromise SetupAudioMixers()
        {
            var audioMixerPromises = new List<IPromise>();
            // Every mixer load starts at once, and All resolves only when every channel has bound
            // its mixer.
            foreach (GameAudioOutputChannel channel in Enum.GetValues(typeof(GameAudioOutputChannel)))
            {
                var mixerKey = $"AudioMixer-{channel}";
                audioMixerPromises.Add(_contentFactory.Load<UnityEngine.Audio.AudioMixer>(new RuntimeContentItemPayload(mixerKey, mixerKey, "AudioMixers", "AssetBundle"))
                    .Then(audioMixer => GameAudioService.BindAudioMixer(channel, audioMixer)));
            }

            return audioMixerPromises.All();
        }

        private IPromise SetupSounds()
        {
            var soundBankPromises = new List<IPromise>();

            // Each bank key must match an item in the content set; the first missing one logs
            // fatally and fails setup without loading any later bank.
            foreach (var soundBankKey in Settings.SoundBankKeys)
            {
                var contentItemPayload = ContentSet.FindByName(soundBankKey);

                if (contentItemPayload == null)
                {
                    var msg = $"Could not find soundbank payload with name: {soundBankKey}";
                    LogService.Fatal(msg);
                    return Promise.Failed(new Exception(msg));
                }

                GameSoundBankLocator.CacheContentItem(soundBankKey, contentItemPayload);
                soundBankPromises.Add(GameSoundBankLocator.LoadBank(soundBankKey));
            }

            // An empty SoundBankKeys list resolves at once.
            if (soundBankPromises.Count == 0)
                return Promise.Resolved();

            return soundBankPromises.All();
        }

        /// <summary>
        /// Starts the activity with the server (the session the end payload closes); the level
        /// itself is read from the content set in the next step.
        /// </summary>
        private IPromise StartGameSession()
        {
            return _gameSessionService.StartGame<LevelDataPayload>()
                .Then(() => LearningAnalyticsService.LogStartActivity());
        }

        private IPromise SetupLevelData()
        {
            return ContentLoadingService
                .LoadAndDeserializeJson<LevelDataPayload>(
                    ContentSet,
                    Settings.LevelDataName)
                .Chain(_gameDataService.SetLevelData);
        }

        private IPromise SetupPhonemeBlendValues()
        {
            return ContentLoadingService
                .LoadAndDeserializeJson<PhonemeBlendDataPayload>(
                    ContentSet,
                    Settings.PhonemeBlendValuesDataName
                    )
                .Chain(_gameDataService.SetPhonemeBlendValues);
        }

        private IPromise SetupBlurtAnimationValues()
        {
            return ContentLoadingService
                .LoadAndDeserializeJson<BlurtAnimatedTextureDataPayload>(
                    ContentSet,
                    Settings.BlurtAnimatedTextureDataName
                )
                .Chain(_gameDataService.SetBlurtAnimatedTextureData);
        }

        private IPromise SetupHelpingHand()
        {
            // A unit scale offset leaves the helping hand at its default size.
            _helpingHandService.SetScaleOffset(new Vector3(1, 1, 1));
            WorldController.HelpingHand = _helpingHandService;
            return Promise.Resolved();
        }

        protected virtual IPromise SetupInactivityService()
        {
            // Prompts fire after 10, 20 and 30 seconds of inactivity, and each one runs
            // HandleInactivity.
            InactivityService.AddPrompt(10f, false, OnInactiveThresholdReached);
            InactivityService.AddPrompt(20f, false, OnInactiveThresholdReached);
            InactivityService.AddPrompt(30f, true, OnInactiveThresholdReached);
            // The timer is cancelled right after the prompts are registered, so no countdown runs
            // during setup.
            InactivityService.CancelTimer();
            return Promise.Resolved();
        }

        protected IPromise OnInactiveThresholdReached()
        {
            GameCoroutineService.Run(HandleInactivity());
            return Promise.Resolved();
        }

        public void SetHelpingHandOnForDot()
        {
            // Both show calls place the hand at the blurt mover's current world position.
            WorldController.HelpingHand.Show(PaintCanvasRef._blurtMover.transform.position, false);
        }

        public void TurnHelpingHandOn()
        {
            WorldController.HelpingHand.Show(PaintCanvasRef._blurtMover.transform.position, false);
        }

        public void TurnHelpingHandOff()
        {
            WorldController.HelpingHand.Hide();
        }

        private IEnumerator<float> HandleInactivity()
        {
            // The inactivity timer is held while narration plays so that it does not count toward
            // the next threshold, and it is released after the prompt is logged.
            InactivityService.PauseTimer(true);

            string message = "placeholder";

            // Choice of prompt, in order: a special-dot letter on its first stroke asks for a tap;
            // tracing states ask to trace (level 2) or drag the blurt (other levels); otherwise
            // colouring asks to colour the animal, or, at level 3, plays a two-part riddle.
            if (PaintCanvasRef.CurrentPointerPainter._specialDotMechanic && PaintCanvasRef.StrokeCounter == 1)
            {
                PlaySound("narr_tap_here", false, false);
                message = "IP_TAP_HERE";
            }
            else if (PaintCanvasRef.CurrentTraceState == PaintCanvas.TraceStates.TraceAll
                     || PaintCanvasRef.CurrentTraceState == PaintCanvas.TraceStates.TraceTexture)
            {
                if (InactivityService.InactivityLevel == 2)
                {
                    PlaySound("narr_trace_the_letter", false, false);
                    message = "IP_TRACE_THE_LETTER";
                }
                else
                {
                    PlaySound("narr_drag_the_blurt_to_the_star", false, false);
                    message = "IP_DRAG_THE_BLURT_TO_THE_STAR";
                }
            }
            else
            {
                if (InactivityService.InactivityLevel == 3)
                {
                    IPromise firstSentence;
                    
                    // The letter "x" gets the "ends with" wording, and every other letter gets
                    // "starts with".
                    if (PaintCanvasRef._uppercasePainter.Letter == "x")
                    {
                        firstSentence = PlaySound("narr_what_animal_ends_with_this_letter", false, false);
                    }
                    else
                    {
                        firstSentence = PlaySound("narr_what_animal_starts_with_this_letter", false, false);
                    }
    
                    // Polls once per frame until the first sentence's promise resolves, then
                    // leaves a 0.2 s gap before the second sentence so the two lines do not
                    // overlap.
                    while (firstSentence.State != PromiseState.Resolved)
                        yield return 0f;
                    
                    yield return Timing.WaitForSeconds(0.2f);
                    PlaySound("narr_color_here_to_find_out", false, false);
                    
                    message = "IP_COLOR_HERE_TO_FIND_OUT";
                }
                else
                {
                    PlaySound("narr_color_the_animal", false, false);
                    message = "IP_COLOR_THE_ANIMAL";
                }
            }
            // The logged message key matches the narration line chosen above.
            LearningAnalyticsService.LogInactivityPrompt(message, InactivityService.InactivityTimer);
            InactivityService.PauseTimer(false);
            yield return 0.00f;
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

        protected IPromise TryStartNextRound()
        {
            // The music cue is sent before the round setup, so it plays from the first round on.
            PlaySound("ATT__BG_music", false, false); //THIS is weird, but plays music from the start of the level
            
            PaintCanvasRef.SetupLetters();
            // The canvas intro runs as a coroutine without being awaited, so the round reset and
            // round intro start alongside it.
            GameCoroutineService.Run(PaintCanvasRef.PlayIntro());
            
            return ResetForRound()
                .Chain(PlayRoundIntroSequence);
        }
        
        protected abstract IPromise PlayLevelIntroSequence();
        protected abstract IPromise PlayLevelOutroSequence(bool isSuccess);
        
        protected virtual IPromise ResetForRound()
        {
            PlayerDataService.ResetForRound();
            return Promise.Resolved();
        }
        
        protected abstract IPromise PlayRoundIntroSequence();
        protected abstract IPromise PlayQuestionSequence();

        private void OnHomeButtonClicked(object sender, ClickableEventArgs args)
        {
            LearningAnalyticsService.LogEndActivity(GameEndType.Exit, null);
            GameEnd(new GameEndedEventArgs(GameEndType.Exit));
        }

        private void OnActivityEndedSuccessfully(ReadingActivityEndResponse response)
        {
            // Both activity-end callbacks log the outcome and then dispose, so cleanup happens
            // whether ending succeeds or fails.
            LogService.Info("Activity ended successfully.");
            Dispose();
        }

        private void OnActivityEndFailure(Exception exception)
        {
            LogService.FatalFormat("Activity End failed, with exception: {0}", exception);
            Dispose();
        }

        public virtual void Dispose()
        {
            // Coroutines are killed by tag, so only coroutines started under these two tags are
            // stopped.
            GameCoroutineService.KillAll("TrackTracerCoreCoroutine");
            GameCoroutineService.KillAll("HelpingHandFollow");
            // WorldController must already be set, because the handler is removed without a null
            // check.
            WorldController.HomeButtonClicked -= OnHomeButtonClicked;
            
            ResetLighting();
        }

        #region Ambient Lighting

        /// <summary>
        /// Captures the mode and colour before ApplyBaseLightSettings and SetNewAmbientLightColor
        /// overwrite them; ResetLighting writes back only these two values.
        /// </summary>
        private IPromise SavePreviousLightingSettings()
        {
            _prevAmbientMode = RenderSettings.ambientMode;
            _prevAmbientColor = RenderSettings.ambientLight;
            return Promise.Resolved();
        }

        private IPromise SetNewAmbientLightColor()
        {
            // The hex overload below adds the leading "#" before parsing.
            SetAmbientLighting("695E5B");
            return Promise.Resolved();
        }

        private void SetAmbientLighting(Color lightColor, AmbientMode ambientMode = AmbientMode.Flat)
        {
            RenderSettings.ambientLight = lightColor;
            RenderSettings.ambientMode = ambientMode;
        }

        // This version takes a hex string
        protected void SetAmbientLighting(string colorHex, AmbientMode ambientMode = AmbientMode.Flat)
        {
            Color colorValue;
            // A parse failure is logged but does not stop the call; the Color overload is still
            // called with the value TryParseHtmlString produced.
            if (!ColorUtility.TryParseHtmlString("#" + colorHex, out colorValue))
            {
                Debug.LogError("Failed to parse hex color: " + colorHex);
            }

            SetAmbientLighting(colorValue, ambientMode);
        }

        private void ResetLighting()
        {
            RenderSettings.ambientMode = _prevAmbientMode;
            RenderSettings.ambientLight = _prevAmbientColor;
        }

        private IPromise ApplyBaseLightSettings()
        {
            // Set values to ensure flat lighting that's not affected by skybox, reflections etc.
            RenderSettings.customReflection = null; // Clear any custom reflection cubemap
            RenderSettings.ambientMode = AmbientMode.Flat;
            // Black is written here and then replaced by SetNewAmbientLightColor, which runs later
            // in the setup chain.
            RenderSettings.ambientLight = Color.black; // Set the ambient color to black to remove gradient effect
            RenderSettings.ambientIntensity = 1.0f; // Ensure the ambient effects are not overly strong
            RenderSettings.reflectionIntensity = 0.0f; // Turn off reflection intensity

            return Promise.Resolved();
        }

        #endregion

        public void GameEnd(GameEndedEventArgs quitArgs)
        {
            var payload = new TrackTracerEndActivityDataPayload(quitArgs.EndType);
            // The end payload carries the end type and the game's activity id as a string.
            payload.ActivityId = Entity.Scene.Game.GameInfo.GameActivityId.ToString();

            // The session is told to end before local cleanup runs.
            _gameSessionService.EndGame(quitArgs, payload, null);
            Dispose();
            Debug.Log("Game is ending here");
        }

        protected IPromise PlaySound(string soundToPlay, bool fromInactivity = false, bool useStoredTime = false)
        {
            // A synchronous exception from Play becomes a rejected promise, so callers that chain
            // on the result get a failure instead of an exception.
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
    }
}
