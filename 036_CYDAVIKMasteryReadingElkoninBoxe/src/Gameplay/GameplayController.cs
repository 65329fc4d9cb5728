/*
 * Runs one gameplay mode of the activity, built from the scene's first content set. Setup starts a
 * fixed, ordered chain of asynchronous steps. The chain loads world data, materials, sound banks,
 * blend and phoneme data and card sprites, builds the world controller and subscribes to its
 * events, then registers inactivity prompts and back-button handlers. It ends by resetting the
 * level, playing the level intro and trying to start the first round. Subclasses supply the intro
 * and outro sequences, the questions, the inactivity response and the drag handlers, while
 * TryStartNextRound chooses between success, failure and another round. Pause and resume freeze
 * and restore walkers, coroutines, audio, tweens and animators together, and quitting or finishing
 * reports to the game session and then calls Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld.Data;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.PlayerData;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay
{
    /// <summary>
    /// Abstract base for the different types of gameplay modes 
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    internal abstract class GameplayController<TData> : EntityComponent<TData> where TData : IGameplaySettings
    {
        /// <summary>
        /// Private services filled in by the container through [Inject]; only this base class can
        /// reach them, while subclasses use the protected properties below.
        /// </summary>
        [Inject]
        private IGameSessionService _gameSessionService;
        [Inject]
        private IGameDataService _gameDataService;
        [Inject]
        private IContentFactory _contentFactory;
        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject]
        private IMvcFactory _mvcFactory;
        [Inject]
        private IJsonService _jsonService;
        [Inject]
        private ICoroutineService _coroutineService;
        [Inject]
        private IGameCoroutineService _gameCoroutineService;
        [Inject]
        private IWalkerUpdateService _walkService;

        private AmbientMode _prevAmbientMode;
        private Color _prevAmbientColor;

        /// <summary>
        /// Standard IoC Container
        /// </summary>
        [Inject]
        protected IContainer Container { get; private set; }

        /// <summary>
        /// The setters are private, so subclasses can read these injected services but cannot
        /// replace them.
        /// </summary>
        [Inject]
        protected ILookAtService LookAtService { get; private set; }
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
        protected ILearningAnalyticsService LearningAnalyticsService { get; private set; }
        [Inject]
        protected ILoadingScreenService LoadingScreenService { get; private set; }
        [Inject]
        protected IBackButtonService BackButton { get; private set; }
        
        /// <summary>
        /// Strategy for knowing when the learner has successfully completed different levels
        /// of the game.
        /// </summary>
        protected IValidityStrategy ValidityStrategy { get; set; }
        
        /// <summary>
        /// Service for tallying and summarizing the player's performance over each attempt.
        /// </summary>
        protected IScoreService ScoreService { get; set; }

        /// <summary>
        /// The ContentSet payload for this activity.
        /// </summary>
        protected IContentSetPayload ContentSet { get; private set; }
        /// <summary>
        /// Null until SetGameWorldData runs inside SetupWorldData; SetupWorldController passes it
        /// to WorldController.Setup, so SetupWorldData must come first in the chain.
        /// </summary>
        protected GameWorldData GameWorldData { get; private set; }

        /// <summary>
        /// Game State Handling
        /// </summary>
        protected IGameWorldController WorldController { get; private set; }
        
        /// <summary>
        /// Found in SetupDeskCollider and handed to WorldController.Setup, which is why
        /// SetupDeskCollider runs before SetupWorldController.
        /// </summary>
        protected BoxCollider DeskCollider { get; private set; }
        
        /// <summary>
        /// Cleared to false by ResetForRound at the start of every round; subclasses set it during
        /// the round.
        /// </summary>
        protected bool UsedScaffolding { get; set; }
        
        /// <summary>
        /// Holds only the animators that OnPause switched off, so OnResume re-enables exactly those
        /// and leaves animators that were already disabled alone.
        /// </summary>
        private List<Animator> _pausedAnimators = new List<Animator>();

        /// <summary>
        /// Returns as soon as the chain has started; loading, the intro and the first round
        /// continue asynchronously after Setup returns.
        /// </summary>
        public override void Setup(TData entityComponentSettings)
        {
            base.Setup(entityComponentSettings);

            SetupAsync();
        }

        private IPromise SetupAsync()
        {
            // Only the first content set is used, and every later load in the chain reads from it.
            ContentSet = Entity.Scene.ScenePayload.ContentSets[0];

            // Sequence runs each factory only after the previous promise resolves. World data and
            // the desk collider are ready before the world controller. All data is loaded before
            // ResetForLevel and the intro, and TryStartNextRound runs last.
            var chain = new List<Func<IPromise>>()
            {
                ApplyLightSettings,
                SetupWorldData,
                SetupDeskCollider,
                SetupWorldController,
                SetupSounds,
                SetupElongatedWordBlendData,
                SetupPhonemeBlendValues,
                SetupFinalWordPhonemeValues,
                SetupCardSprites,
                SetupInactivityService,
                SetupBackButton,
                ResetForLevel,
                PlayLevelIntroSequence,
                TryStartNextRound
            };
            return chain.Sequence();
        }

        private IPromise ApplyLightSettings()
        {
            // RenderSettings are global, so this flat, black, zero-intensity ambient light with no
            // custom reflection applies to everything rendered afterwards. The step finishes
            // synchronously with a resolved promise.
            RenderSettings.customReflection = null;
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = Color.black;
            RenderSettings.ambientIntensity = 0;
            RenderSettings.reflectionIntensity = 0;
            return Promise.Resolved();
        }

        #region Setup

        private IPromise SetupWorldData()
        {
            // Chain passes the deserialized object to SetGameWorldData, which stores it and
            // resolves so the sequence can go on.
            return ContentLoadingService.LoadAndDeserializeJson<GameWorldData>(ContentSet, Settings.GameWorldDataName).Chain(SetGameWorldData);
        }

        private IPromise SetGameWorldData(GameWorldData worldData)
        {
            GameWorldData = worldData;
            return Promise.Resolved();
        }

        private IPromise SetupWorldController()
        {
            WorldController = Container.Resolve<IGameWorldController>();
            // These locals are captured by the lambdas below; because the list runs in sequence,
            // each load has assigned its material before WorldController.Setup reads them. A
            // failed load is logged and leaves its variable null, and that null is what Setup
            // receives.
            Material boneMaterial = null, cardMaterial = null, scoreCardMaterial = null;
            var chain = new List<Func<IPromise>>
            {
                () => ContentLoadingService.LoadContentItem<Material>(ContentSet, "BoneMaterial")
                    .Then(m => boneMaterial = m)
                    .Catch(e => Debug.LogError("Could not load BoneMaterial")),
                () => ContentLoadingService.LoadContentItem<Material>(ContentSet, "CardMaterial")
                    .Then(m => cardMaterial = m)
                    .Catch(e => Debug.LogError("Could not load CardMaterial")),
                () => ContentLoadingService.LoadContentItem<Material>(ContentSet, "ScoreCardMaterial")
                    .Then(m => scoreCardMaterial = m)
                    .Catch(e => Debug.LogError("Could not load ScoreCardMaterial")),
                () => WorldController.Setup(transform, GameWorldData, Entity.Scene, ContentSet, boneMaterial, cardMaterial, scoreCardMaterial, Settings.ColorsBlacklist, DeskCollider, Settings.SFXKeys),
                () =>
                {
                    // Subscribed only after WorldController.Setup resolves; Dispose removes these
                    // same five handlers.
                    WorldController.BlurtDragged += OnBlurtDragged;
                    WorldController.BlurtStateChanged += OnBlurtStateChanged;
                    WorldController.BoneDragged += OnBoneDragged;
                    WorldController.SubmitButtonClicked += OnSubmitButtonClicked;
                    WorldController.CardClicked += OnCardClicked;
                    return Promise.Resolved();
                }
            };
            return chain.Sequence();
        }

        private IPromise SetupSounds()
        {
            // Holds started promises rather than factories, so every bank load begins inside the
            // loop and they run together; All waits for all of them.
            var chain = new List<IPromise>();
            foreach (var key in Settings.SoundBankKeys)
            {
                var soundbankPayload = ContentSet.FindByName(key);
                // A missing key is logged as fatal and fails the whole step at once, although
                // banks from earlier keys have already been cached and started loading.
                if (soundbankPayload == null)
                {
                    string msg = "Could not find soundbank payload with name: " + key;
                    LogService.Fatal(msg);
                    return Promise.Failed(new Exception(msg));
                }
                GameSoundBankLocator.CacheContentItem(key, soundbankPayload);
                chain.Add(GameSoundBankLocator.LoadBank(key));
            }
            // With no sound bank keys there is nothing to wait for, so the step resolves
            // immediately.
            if (chain.Count == 0)
            {
                return Promise.Resolved();
            }
            
            return chain.All();
        }

        private IPromise SetupLevelData()
        {
            return ContentLoadingService.LoadAndDeserializeJson<LevelDataPayload>(ContentSet, Settings.LevelDataName).Chain(_gameDataService.SetLevelData);
        }

        private IPromise SetupBackButton()
        {
            // The handlers are attached only after the menu has been initialized. Cancel and No
            // both resume play, and Yes quits the activity.
            return BackButton.Initialize(MenuType.Game, Entity.Scene.GameObject.transform)
                .Then(() => {
                    BackButton.BackButtonSelected += OnPause;
                    BackButton.CancelButtonSelected += OnResume;
                    BackButton.NoButtonSelected += OnResume;
                    BackButton.YesButtonSelected += OnActivityQuit;
                });
        }

        /// <summary>
        /// Each of these loaders deserializes a named asset from the content set and hands it to
        /// the game data service; PlayElongatedWordSequence later reads the elongated blend values
        /// back through that service.
        /// </summary>
        private IPromise SetupElongatedWordBlendData()
        {
            return ContentLoadingService.LoadAndDeserializeJson<ElongatedWordBlendDataPayload>(ContentSet, Settings.ElongatedWordBlendDataName).Chain(_gameDataService.SetElongatedWordBlendValues);
        }

        private IPromise SetupPhonemeBlendValues()
        {
            return ContentLoadingService.LoadAndDeserializeJson<PhonemeBlendDataPayload>(ContentSet, Settings.PhonemeBlendValuesDataName).Chain(_gameDataService.SetPhonemeBlendValues);
        }

        private IPromise SetupFinalWordPhonemeValues()
        {
            return ContentLoadingService.LoadAndDeserializeJson<FinalWordPhonemeDataPayload>(ContentSet, Settings.FinalWordPhonemeValuesDataName).Chain(_gameDataService.SetFinalWordPhonemeValues);
        }

        private IPromise SetupCardSprites()
        {
            return ContentLoadingService.LoadContentItem<SpriteDictionary>(ContentSet, Settings.CardSpritesDictionaryName).Chain(_gameDataService.SetCardSprites);
        }

        private IPromise SetupDeskCollider()
        {
            // If the object at Settings.DeskColliderPath has no BoxCollider, DeskCollider is null
            // and that null is what WorldController.Setup receives.
            var go = transform.GetChildGameObject(Settings.DeskColliderPath);
            DeskCollider = go.GetComponent<BoxCollider>();
            return Promise.Resolved();
        }

        #endregion

        protected virtual IPromise SetupInactivityService()
        {
            // Three prompts at 10, 20 and 30 share one handler, and only the last is registered
            // with true. The timer is cancelled right after registration, while the level is still
            // being set up.
            InactivityService.AddPrompt(10, false, OnInactiveThresholdReached);
            InactivityService.AddPrompt(20, false, OnInactiveThresholdReached);
            InactivityService.AddPrompt(30, true, OnInactiveThresholdReached);
            InactivityService.CancelTimer();
            return Promise.Resolved();
        }
        
        /// <summary>
        /// Called when the inactivity service has determined the player is inactive.
        /// </summary>
        /// <returns></returns>
        protected abstract IPromise OnInactiveThresholdReached();
        
        /// <summary>
        /// The intro to each level. Runs once before starting round 1.
        /// </summary>
        /// <returns></returns>
        protected abstract IPromise PlayLevelIntroSequence();
        /// <summary>
        /// The outro to each level. Runs once when the level ends.
        /// </summary>
        /// <param name="isSuccess">Whether the player passed the level.</param>
        /// <returns></returns>
        protected abstract IPromise PlayLevelOutroSequence(bool isSuccess);

        /// <summary>
        /// Called right at the beginning of each level, before invoking PlayLevelIntroSequence.
        /// </summary>
        /// <returns></returns>
        protected virtual IPromise ResetForLevel()
        {
            // Overrides should call this base version so the player data is reset for the level.
            PlayerDataService.ResetForLevel();

            return Promise.Resolved();
        }

        protected IPromise EndGameAfterFiveSeconds()
        {
            // This wait is started without the "soundhound.coroutines" group name, so Dispose's
            // Cancel on that group does not target it; when it finishes, the activity ends as
            // Complete.
            return WaitPromiseService.Run(5).Then(OnActivityEnd);
        }

        /// <summary>
        /// Called at the beginning of each round and at the beginning of each level.
        /// </summary>
        /// <returns></returns>
        protected IPromise TryStartNextRound()
        {
            // End the level successfully if the player has passed it.
            if (ScoreService.HasPlayerPassedLevel())
            {
                return PlayLevelOutroSequence(true);
            }
            // If there are no more rounds in the current level OR we can't proceed to the next level, then the level has ended.
            if (!PlayerDataService.TryProceedToNextRound())
            {
                return PlayLevelOutroSequence(false);
            }

            // Otherwise continue the level.
            return ResetForRound().Chain(PlayRoundIntroSequence);
        }
        /// <summary>
        /// The intro sequence for each round within a level.
        /// </summary>
        /// <returns></returns>
        protected abstract IPromise PlayRoundIntroSequence();
        /// <summary>
        /// The standard question sequence, played at the beginning of each round.
        /// </summary>
        /// <returns></returns>
        protected abstract IPromise PlayQuestionSequence();

        /// <summary>
        /// Called at the beginning of each round.
        /// </summary>
        /// <returns></returns>
        protected virtual IPromise ResetForRound()
        {
            PlayerDataService.ResetForRound();
            UsedScaffolding = false;
            return Promise.Resolved();
        }

        protected void OnBoneFedToDog()
        {
            // Setting the bones kinematic takes them out of physics simulation. The promise from
            // PlayQuestionSequence is discarded, so the caller does not wait for the question.
            WorldController.MakeDogPlayExpression(DogExpression.Chomp);
            WorldController.SetAllBonesKinematicEnabled(true);
            PlayQuestionSequence();
        }

        #region Audio
        
        public IPromise PlayIndividualPhoneme(IBlurtController blurt, BlurtExpression expression = BlurtExpression.PhonemeJump)
        {
            // A null blurt fails immediately without starting any animation or audio.
            if (blurt == null)
            {
                return Promise.Failed(new Exception("Cannot play phoneme animation on a blurt that does not exist."));
            }

            // The voice-over key is built by inserting the blurt's SoundId into
            // Settings.BlurtVoKeys.PhonemeFormat.
            var phonemeVoKey = string.Format(Settings.BlurtVoKeys.PhonemeFormat, blurt.SoundId);
            // The animation, the expression and the voice-over start together; All resolves once
            // all three have finished.
            var promises = new[]
            {
                blurt.PlayPhonemeAnimation(),
                blurt.PlayExpression(expression),
                GameAudioService.Play(phonemeVoKey)
            };
            var promise = promises.All();

            // On cancellation only the voice-over is stopped, and the combined promise fails with
            // PromiseCanceledException, so anything chained on it sees the cancellation as a
            // failure.
            promise.CancelRequested += (e, args) =>
            {
                GameAudioService.Stop(phonemeVoKey, true);
                promise.Fail(new PromiseCanceledException());
            };
            
            return promise;
        }

        private IPromise _individualPhonemesSequencePromise;
        /// <summary>
        /// Plays each blurt's phoneme animation, expression and sound, one blurt after another.
        /// </summary>
        /// <param name="usePlacedBlurts"></param>
        /// <returns>An IPromise that resolves when all of the available phonemes have played.</returns>
        protected IPromise PlayIndividualPhonemesSequence(bool usePlacedBlurts = false)
        {
            IList<IBlurtController> blurtsToUse;
            // Chooses between the blurts currently placed in slots and the ones not yet placed.
            if (usePlacedBlurts)
            {
                blurtsToUse = WorldController.GetBlurtPlacedStates();
            }
            else
            {
                blurtsToUse = WorldController.GetUnplacedBlurts();
            }

            var chain = new Func<IPromise>[blurtsToUse.Count];

            for (var i = 0; i < blurtsToUse.Count; i++)
            {
                // Each lambda needs its own copy of the blurt. Capturing the loop variable i would
                // make every lambda read i after the loop ended, which would be Count. Storing
                // factories means each blurt starts only after the previous one has finished.
                var localBlurt = blurtsToUse[i];
                chain[i] = () => PlayIndividualPhoneme(localBlurt);
            }

            _individualPhonemesSequencePromise = chain.Sequence();
            return _individualPhonemesSequencePromise;
        }

        protected IPromise PlayElongatedWordSequence()
        {
            var word = PlayerDataService.CurrentWord;
            var colVoKey = string.Format(Settings.BlurtVoKeys.ElongatedWordFormat, word);
            // The elongated-word voice-over starts right away and runs alongside the blurt
            // animations.
            IPromise walkPromise = GameAudioService.Play(colVoKey);

            var blurtPlacedStates = WorldController.GetBlurtPlacedStates();
            // There is one promise per slot; empty slots get a resolved promise so the array has
            // no null entries when All is called.
            var blurtPromises = new IPromise[blurtPlacedStates.Length];

            var blurtChain = new List<Func<IPromise>>();

            // The word's blend value selects a set of phoneme intervals, indexed by slot. For
            // example, with three slots and the middle one empty, the timed chain has two steps
            // that use intervals[0] and intervals[2].
            var blendValue = _gameDataService.GetElongatedSequenceBlendValue(word);
            var phonemeIntervalData = _gameDataService.GetElongatedSequencePhonemeIntervals(blendValue);

            for (var i = 0; i < blurtPlacedStates.Length; i++)
            {
                if (blurtPlacedStates[i] == null)
                {
                    blurtPromises[i] = Promise.Resolved();
                    continue;
                }
                // Every placed blurt begins its elongated sequence immediately; only the phoneme
                // animations below are spaced out over time.
                blurtPromises[i] = blurtPlacedStates[i].PlayElongatedSequence(PlayerDataService.CurrentWord);

                var currentInterval = phonemeIntervalData[i];
                var currentBlurt = blurtPlacedStates[i];
                // Each step fires the blurt's phoneme animation without waiting for it, then waits
                // that slot's interval before the next blurt's step.
                blurtChain.Add(() =>
                {
                    currentBlurt.PlayPhonemeAnimation();
                    return WaitPromiseService.Run(currentInterval);
                });
            }

            var blurtPromise = blurtPromises.All();
            var blurtSequencePromise = blurtChain.Sequence();
            var seekBarPromise = WorldController.PlaySeekBar(PlayerDataService.CurrentWord, true);
            
            // All four run in parallel: the voice-over, the timed phoneme chain, every blurt's
            // elongated sequence and the seek bar. The returned promise resolves when the last of
            // them finishes.
            return new[] { walkPromise, blurtSequencePromise, blurtPromise, seekBarPromise }.All();
        }
        
        protected IPromise PlayCombinedWord()
        {
            // Plays the whole word with the blurt word key, while the placed blurts play their
            // unison expression at the same time.
            var wozVoKey = string.Format(Settings.BlurtVoKeys.WordFormat, PlayerDataService.CurrentWord);
            var audioPromise = GameAudioService.Play(wozVoKey);

            var expressionPromise = WorldController.PlayBlurtUnison(PlayerDataService.CurrentWord);

            return new[] { audioPromise, expressionPromise }.All();
        }

        #endregion

        protected IPromise ResetPlacedBlurts(bool returnToDefaultPlane)
        {
            // Dragging is switched off first so the learner cannot move blurts while they are
            // being reset.
            WorldController.SetAllBlurtsDraggableEnabled(false);
            
            var blurts = WorldController.GetBlurtPlacedStates();
            var jumpPromises = new List<IPromise>();
            // The index advances for every slot, including empty ones, so dropzone names follow
            // the slot position. Slot 0 is "left_answer_box", 1 is "center_answer_box" and 2 is
            // "right_answer_box"; any later slot stays "answer_box".
            var dropzoneIndex = 0;
            foreach (var blurt in blurts)
            {
                var answerBox = "answer_box";
                var dropzone = dropzoneIndex++;
                switch (dropzone)
                {
                    case 0: answerBox = "left_" + answerBox; break;
                    case 1: answerBox = "center_" + answerBox; break;
                    case 2: answerBox = "right_" + answerBox; break;
                }
                
                if (blurt != null)
                {
                    // The blurt leaves its goal and the validity strategy's options first. The
                    // analytics event then records the option as "/SoundId/" along with the placed
                    // phonemes read after that removal.
                    WorldController.RemoveBlurtFromAnyGoal(blurt);
                    ValidityStrategy.TryRemoveOption(blurt.SoundId);
                    
                    var optionSelected = $"/{blurt.SoundId}/";
                    var placedPhonemes = WorldController.GetBlurtPlacedPhonemes();
                    // When returnToDefaultPlane is false, the blurt only leaves its goal and
                    // option: no analytics event is logged, its state is not changed and it does
                    // not move.
                    if (returnToDefaultPlane)
                    {
                        var answerChange = new AnswerChangeEvent(AnswerChangeEvent.EventType.RemovedSelection, optionSelected, placedPhonemes.ToArray());
                        answerChange.SetAnswerDropzone(answerBox);
                        LearningAnalyticsService.AddAnalyticsEvent(answerChange);
                    }

                    if (returnToDefaultPlane)
                    {
                        blurt.State = BlurtState.Idle;
                        // The returned promise waits for every jump started here.
                        jumpPromises.Add(WorldController.JumpBlurtToDefaultPlane(blurt, .025f, .5f, true));
                    }
                }
            }
            return jumpPromises.All();
        }
        
        /// <summary>
        /// The indices refer to positions in the placed-blurt array and must lie inside it; {1, 2},
        /// for example, resets the center and right slots and leaves the left one. Unlike
        /// ResetPlacedBlurts, no analytics event is logged.
        /// </summary>
        protected IPromise ResetPlacedBlurtsAtIndices(int[] indicesToResetFrom, bool returnToDefaultPlane)
        {
            WorldController.SetAllBlurtsDraggableEnabled(false);
            
            var blurts = WorldController.GetBlurtPlacedStates();
            var jumpPromises = new List<IPromise>();

            foreach (var i in indicesToResetFrom)
            {
                var blurt = blurts[i];
                if (blurt != null)
                {
                    WorldController.RemoveBlurtFromAnyGoal(blurt);
                    ValidityStrategy.TryRemoveOption(blurt.SoundId);
                    if (returnToDefaultPlane)
                    {
                        blurt.State = BlurtState.Idle;
                        jumpPromises.Add(WorldController.JumpBlurtToDefaultPlane(blurt, .025f, .5f, true));
                    }
                }
            }
            return jumpPromises.All();
        }

        protected IPromise PlayBaseAnswerSequence()
        {
            WorldController.MakeDogPlayExpression(DogExpression.RaiseEars);
            // The half-second wait belongs to the "soundhound.coroutines" group, the same group
            // Dispose cancels.
            return WaitPromiseService.Run(.5f, "soundhound.coroutines");
        }

        public void OnApplicationFocus(bool focus)
        {
            // Forwards each focus gain or loss to learning analytics.
            LearningAnalyticsService.LogFocus(focus);
        }

        #region Menu

        protected virtual void OnPause()
        {
            // Walkers, game coroutines, the "soundhound.coroutines" group, audio, every DOTween
            // tween, enabled child animators and the world controller are all frozen together.
            // OnResume undoes each of these.
            _walkService.IsPaused = true;
            
            _gameCoroutineService.PauseAll();
            _coroutineService.PauseCoroutines("soundhound.coroutines");
            GameAudioService.PauseAll();
            DOTween.PauseAll();
            // Only animators that are enabled now are switched off and recorded, so OnResume
            // restores the state the animators had at pause time.
            _pausedAnimators.Clear();
            var animators = GetComponentsInChildren<Animator>();
            for (var i = 0; i < animators.Length; i++)
            {
                if (animators[i].enabled)
                {
                    animators[i].enabled = false;
                    _pausedAnimators.Add(animators[i]);
                }
            }

            WorldController.Pause();
            
            LearningAnalyticsService.LogPause(true);
        }

        protected virtual void OnResume()
        {
            // Mirrors OnPause: each paused system is resumed, and only the recorded animators are
            // re-enabled before the list is cleared.
            _walkService.IsPaused = false;
            
            _gameCoroutineService.ResumeAll();
            _coroutineService.ResumeCoroutines("soundhound.coroutines");
            GameAudioService.ResumeAll();
            DOTween.PlayAll();
            foreach (var animator in _pausedAnimators)
            {
                animator.enabled = true;
            }
            _pausedAnimators.Clear();

            WorldController.Resume();
            
            LearningAnalyticsService.LogPause(false);
        }

        private void OnActivityQuit()
        {
            // The back-button handlers are detached first, so further menu presses no longer reach
            // this controller.
            BackButton.BackButtonSelected -= OnPause;
            BackButton.CancelButtonSelected -= OnResume;
            BackButton.NoButtonSelected -= OnResume;
            BackButton.YesButtonSelected -= OnActivityQuit;

            // Re-enables collisions of layer 19 with itself before the game ends.
            Physics.IgnoreLayerCollision(19,19, false);
            // The score service's end-of-activity data is wrapped, logged as JSON and sent to the
            // game session with a Quit end type. Dispose runs last.
            var details = new AdaptiveScoringDataPayload<SoundHoundEndActivityDataPayload>(ScoreService.EndActivityData);
            Debug.Log("Cancel Activity Request: " +_jsonService.Serialize(details));
            LearningAnalyticsService.LogEndActivity(GameEndType.Quit, ScoreService.LevelScore);
            _gameSessionService.EndGame<SoundHoundEndActivityDataPayload>(new GameEndedEventArgs(GameEndType.Quit), details, 1);
            Dispose();
        }
        
        /// <summary>
        /// Follows the same teardown as OnActivityQuit, but ends with Complete and without the
        /// debug log.
        /// </summary>
        private void OnActivityEnd()
        {
            BackButton.BackButtonSelected -= OnPause;
            BackButton.CancelButtonSelected -= OnResume;
            BackButton.NoButtonSelected -= OnResume;
            BackButton.YesButtonSelected -= OnActivityQuit;

            Physics.IgnoreLayerCollision(19, 19, false);
            var details = new AdaptiveScoringDataPayload<SoundHoundEndActivityDataPayload>(ScoreService.EndActivityData);
            LearningAnalyticsService.LogEndActivity(GameEndType.Complete, ScoreService.LevelScore);
            _gameSessionService.EndGame<SoundHoundEndActivityDataPayload>(new GameEndedEventArgs(GameEndType.Complete),
                details, 1);
            Dispose();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// These three abstract handlers are subscribed to the world controller in
        /// SetupWorldController and removed in Dispose.
        /// </summary>
        protected abstract void OnBoneDragged(object sender, DraggableEventArgs args);

        protected abstract void OnBlurtStateChanged(object sender, BlurtStateChangedArgs args);

        protected abstract void OnBlurtDragged(object sender, DraggableEventArgs args);
        
        protected void OnCardClicked(object sender, ClickableEventArgs args)
        {
            // Clicks are ignored unless SetIdleInteractionsAllowed has made cards clickable, and
            // also when the sender is not a card controller.
            if (!WorldController.IsCardClickable)
            {
                return;
            }

            var card = sender as ICardController;
            if (card == null)
            {
                return;
            }

            // Uses the narrator's word key, unlike PlayCombinedWord, which uses the blurt word
            // key.
            var wozVoKey = string.Format(Settings.NarratorVoKeys.WordFormat, card.Word);
            GameAudioService.Play(wozVoKey);
        }

        protected virtual void OnSubmitButtonClicked(object sender, ClickableEventArgs args)
        {
            // Plays the submit sound and records an attempt made of the currently placed phonemes.
            // Overrides should call this base version so the attempt is recorded.
            GameAudioService.Play(Settings.SFXKeys.SubmitButton);

            var blurtPlacedPhonemes = WorldController.GetBlurtPlacedPhonemes();
            var dataPayload = new SoundHoundAttemptDataPayload
            {
                SelectedPhonemes = blurtPlacedPhonemes.ToArray()
            };
            ScoreService.AddAttempt(dataPayload);
        }

        #endregion

        /// <summary>
        /// Allows cards to be clickable and blurt idle breaks to play.
        /// </summary>
        /// <param name="toEnable"></param>
        protected void SetIdleInteractionsAllowed(bool toEnable)
        {
            // Card clicks and blurt idle breaks are switched on and off together.
            WorldController.IsCardClickable = toEnable;
            WorldController.SetBlurtIdleBreaksEnabled(toEnable);
        }
        
        public void SetLookAtTarget(Transform newTarget)
        {
            // Points every look-at user registered with the service at the new target.
            LookAtService.SetTargetForAll(newTarget);
        }
        
        public virtual void Dispose()
        {
            // Cancels pending waits in the "soundhound.coroutines" group and detaches the world
            // controller events. The back-button handlers are detached by OnActivityQuit and
            // OnActivityEnd, not here.
            WaitPromiseService.Cancel("soundhound.coroutines");
            WorldController.BlurtDragged -= OnBlurtDragged;
            WorldController.BlurtStateChanged -= OnBlurtStateChanged;
            WorldController.BoneDragged -= OnBoneDragged;
            WorldController.SubmitButtonClicked -= OnSubmitButtonClicked;
            WorldController.CardClicked -= OnCardClicked;
        }
    }
}
