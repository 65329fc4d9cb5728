/*
 * Abstract base for the gameplay components of this game. On Setup it runs an ordered promise
 * chain that saves and overrides the scene's ambient lighting, loads world data, builds and wires
 * the world controller, loads sound banks, phoneme blend values and card sprites, hooks up the
 * back-button menu, resets per-level player data and hides the loading screen. Subclasses supply
 * the ten input handlers the world controller raises, and they must set ScoreService before
 * GameEnd reads it. Inactivity prompts run as tagged coroutines, tracked in current and previous
 * fields so they can be restarted, swapped or resumed. Menu pause and application pause share one
 * set of flags that freezes animators, audio, coroutines and tweens together, and Dispose stops
 * the tagged coroutines and removes the handlers.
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
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld.Data;
using CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData;
using CYDAVIK.Mastery.Reading.SoundBlaster.ScriptableDictionaries;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay
{
    internal abstract class GameplayController<TData> : EntityComponent<TData>
        where TData : IGameplaySettings
    {
        [Inject]
        private IGameSessionService _gameSessionService;
        [Inject] protected IGameDataService _gameDataService;
        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject]
        private IMvcFactory _mvcFactory;
        [Inject]
        private ILoadingScreenService _loadingScreenService;
        [Inject] protected IGameActivityService GameActivityService;
        [Inject] protected ILearningAnalyticsService LearningAnalyticsService;
        [Inject] protected IJsonService JsonService;

        [Inject] protected IContainer Container { get; private set; }
        [Inject] protected IBackButtonService BackButton { get; private set; }
        [Inject] protected IContentLoadingService ContentLoadingService { get; private set; }
        [Inject] protected IGameSoundBankLocator GameSoundBankLocator { get; private set; }
        [Inject] protected IGameAudioService GameAudioService { get; private set; }
        [Inject] protected IWaitPromiseService WaitPromiseService { get; private set; }
        [Inject] protected IPlayerDataService PlayerDataService { get; private set; }
        [Inject] protected IGameCoroutineService GameCoroutineService { get; private set; }

        protected IContentSetPayload ContentSet { get; private set; }
        protected GameWorldData GameWorldData { get; private set; }

        protected IGameWorldController WorldController { get; private set; }

        protected int WaLevel { get; set; }

        protected IScoreService ScoreService { get; set; }

        /// <summary>
        /// Playlist index for subclasses; nothing in this class reads or writes it.
        /// </summary>
        protected int CurrentPlaylist;

        public override void Setup(TData entityComponentSettings)
        {
            Debug.Log("GameplayControllerSetup Called");
            base.Setup(entityComponentSettings);
            // The promise returned by SetupAsync is not awaited, so Setup returns before loading
            // finishes and the remaining steps run as their promises resolve.
            SetupAsync();
            
        }

        private IPromise SetupAsync()
        {
            // Only the first content set in the scene payload is used, so the scene must carry at
            // least one; every later load reads from this set.
            ContentSet = Entity.Scene.ScenePayload.ContentSets[0];
            // Order matters here. Lighting is saved before either override changes it. World data
            // must be set before SetupWorldController, because InitializeWorldController passes
            // GameWorldData in. ResetForLevel runs just before the loading screen is hidden, so
            // play starts from clean per-level state.
            return PromiseUtilities.Sequence(
                SavePreviousLightingSettings,
                ApplyBaseLightSettings,
                ApplyCustomLightSettings,
                SetupWorldData,
                SetupWorldController,
                SetupSounds,
                SetupPhonemeBlendValues,
                SetupCardSprites,
                SetupHelpingHand,
                SetupBackButton,
                ResetForLevel,
                HideLoadingScreen);	
        }

        private IPromise SetupWorldData()
        {
            // The JSON named in the settings is deserialized and handed to SetGameWorldData, so
            // GameWorldData stays null until this promise resolves.
            return ContentLoadingService
                .LoadAndDeserializeJson<GameWorldData>(ContentSet, Settings.GameWorldDataName)
                .Chain(SetGameWorldData);
        }

        private IPromise SetGameWorldData(GameWorldData worldData)
        {
            GameWorldData = worldData;
            return Promise.Resolved();
        }

        private IPromise SetupPhonemeBlendValues()
        {
            Debug.Log("SetupPhonemeBlendValues Called "+ Settings.PhonemeBlendValuesDataName);
            // The deserialized payload goes straight to the game data service; this class keeps no
            // copy.
            return ContentLoadingService
                .LoadAndDeserializeJson<PhonemeBlendDataPayload>(ContentSet, Settings.PhonemeBlendValuesDataName)
                .Chain(_gameDataService.SetPhonemeBlendValues);
        }

        /// <summary>
        /// The controller is resolved from the container and set up first. The handlers are
        /// subscribed only after Setup's promise resolves, so no input event reaches a subclass
        /// while the world is still initializing.
        /// </summary>
        protected virtual IPromise SetupWorldController()
        {
            // Overrides that replace this method must still assign WorldController, since Dispose,
            // pause handling and GetSelectedValue all use it.
            WorldController = Container.Resolve<IGameWorldController>();
            return PromiseUtilities.Sequence(
                InitializeWorldController,
                () =>
                {
                    WorldController.BlurtDragged += OnBlurtDragged;
                    WorldController.LeverDragged += OnLeverDragged;
                    WorldController.SubmitButtonClicked += OnSubmitButtonClicked;
                    WorldController.WordCardClicked += OnWordCardClicked;
                    WorldController.LeverClicked += OnLeverClicked;
                    WorldController.ShelfClicked += OnShelfClicked;
                    WorldController.CubbyClicked += OnCubbyClicked;
                    WorldController.Slot1Clicked += OnSlot1Clicked;
                    WorldController.Slot2Clicked += OnSlot2Clicked;
                    WorldController.Slot3Clicked += OnSlot3Clicked;
                    return Promise.Resolved();

                });
        }

        /// <summary>
        /// Loads every configured sound bank in parallel and resolves when all have loaded. An
        /// empty key list resolves at once.
        /// </summary>
        private IPromise SetupSounds()
        {
            List<IPromise> promises = new List<IPromise>();	

            foreach (string soundBankKey in Settings.SoundBankKeys)
            {
                IContentItemPayload itemPayload = ContentSet.FindByName(soundBankKey);

                // A missing payload logs a fatal message and fails the whole setup chain at the
                // first bad key. Banks already started for earlier keys keep loading.
                if (itemPayload == null)
                {
                    string message = $"Could not find soundbank payload with name: {soundBankKey}";
                    LogService.Fatal(message);
                    return Promise.Failed(new Exception(message));
                }

                // Each payload is cached under its key before LoadBank is called with that same
                // key.
                GameSoundBankLocator.CacheContentItem(soundBankKey, itemPayload);

                promises.Add(GameSoundBankLocator.LoadBank($"{soundBankKey}"));
            }

            return promises.Count == 0
                ? Promise.Resolved()
                : PromiseUtilities.All(promises);
        }

        /// <summary>
        /// Loads the level data JSON into the game data service, in the same way as the phoneme
        /// blend values.
        /// </summary>
        private IPromise SetupLevelData()
        {
            return ContentLoadingService
                .LoadAndDeserializeJson<LevelDataPayload>(ContentSet, Settings.LevelDataName)
                .Chain(_gameDataService.SetLevelData);
        }

        private IPromise SetupCardSprites()
        {
            return ContentLoadingService
                .LoadContentItem<SpriteDictionary>(ContentSet, Settings.CardSpritesDictionaryName)
                .Chain(_gameDataService.SetCardSprites);
        }

        private IPromise SetupHelpingHand()
        {
            return Promise.Resolved();
        }

        protected virtual IPromise SetupInactivityService()
        {
            return Promise.Resolved();
        }

        protected virtual IPromise ResetForLevel()
        {
            // Per-level reset, run once during setup; subclasses can override it to add their own
            // state and should still call PlayerDataService.ResetForLevel.
            PlayerDataService.ResetForLevel();
            return Promise.Resolved();
        }

        protected virtual IPromise ResetForRound()
        {
            // Per-round counterpart of ResetForLevel, for subclasses to call between rounds.
            PlayerDataService.ResetForRound();
            return Promise.Resolved();
        }

        /// <summary>
        /// A prompt coroutine factory: it takes a start delay in seconds and yields float waits to
        /// GameCoroutineService.
        /// </summary>
        protected delegate IEnumerator<float> InactivitySequence(float startDelay);

        /// <summary>
        /// Stops whatever a running prompt started, such as its voice-over, when the prompt is
        /// killed or restarted.
        /// </summary>
        protected delegate void KillMethod();

        /// <summary>
        /// "Nothing" is the sentinel tag for no active prompt; KillInactivitySequence skips KillAll
        /// when it sees it.
        /// </summary>
        protected string CurrentInactivityTag = "Nothing";
        protected InactivitySequence CurrentInactivitySequence;
        protected KillMethod CurrentKillMethod;
        protected float CurrentInactivityStartDelay;
        /// <summary>
        /// Time.time of the last kill or restart. PullTheCrankPrompt reports it to analytics in
        /// milliseconds.
        /// </summary>
        protected float CurrentDelay;

        /// <summary>
        /// Snapshot of the prompt that was active before the current one, used by
        /// StartPreviousInactivitySequence.
        /// </summary>
        protected string PreviousInactivityTag = "Nothing";
        protected InactivitySequence PreviousInactivitySequence;
        protected KillMethod PreviousKillMethod;
        protected float PreviousInactivityStartDelay;

        /// <summary>
        /// Restarts the current prompt after player activity. The tag and sequence are kept, unlike
        /// in KillInactivitySequence. An overrideDelay of -1 means the stored start delay is used.
        /// For example, after StartInactivitySequence(PullTheCrankPrompt, 0, tag), a restart with
        /// no argument waits 10 seconds.
        /// </summary>
        protected void RestartInactivitySequence(float overrideDelay = -1f)
        {
            CurrentDelay = Time.time;
            // Coroutines under the current tag are killed before the kill method runs, so the old
            // prompt cannot start playing audio again after it has been stopped.
            GameCoroutineService.KillAll(CurrentInactivityTag);
            if (CurrentKillMethod != null)
            {
                CurrentKillMethod();
                CurrentKillMethod = null;
            }

            if (CurrentInactivitySequence != null)
            {
                var startDelay = overrideDelay;
                if (startDelay == -1)
                    startDelay = CurrentInactivityStartDelay;
                GameCoroutineService.Run(CurrentInactivitySequence(startDelay), CurrentInactivityTag);
            }
        }

        /// <summary>
        /// Replaces the running prompt with a new one under the given tag.
        /// </summary>
        protected void StartInactivitySequence(InactivitySequence sequenceToRun, float startDelay, string tag)
        {
            // The current prompt is saved as the previous one only when it has set a kill method.
            // PullTheCrankPrompt sets its kill method on its first step, so a prompt that has not
            // yet started does not overwrite the saved one.
            if (CurrentKillMethod != null)
            {
                PreviousKillMethod = CurrentKillMethod;
                PreviousInactivityTag = CurrentInactivityTag;
                PreviousInactivityStartDelay = CurrentInactivityStartDelay;
                PreviousInactivitySequence = CurrentInactivitySequence;
            }

            KillInactivitySequence();
            GameCoroutineService.Run(sequenceToRun(startDelay), tag);

            CurrentInactivitySequence = sequenceToRun;
            CurrentInactivityStartDelay = startDelay;
            // A start delay of 0 runs the prompt immediately this time, but it is stored as 10 so
            // later restarts still wait. For PullTheCrankPrompt, the immediate run also logs no
            // analytics event, because that needs startDelay > 0.
            if (startDelay == 0)
            {
                CurrentInactivityStartDelay = 10;
            }

            CurrentInactivityTag = tag;
        }

        /// <summary>
        /// Brings back the prompt saved by StartInactivitySequence. PreviousInactivitySequence must
        /// be non-null, because the delegate is invoked directly; if no prompt has been saved, the
        /// call throws.
        /// </summary>
        protected void StartPreviousInactivitySequence()
        {
            KillInactivitySequence();
            GameCoroutineService.Run(PreviousInactivitySequence(PreviousInactivityStartDelay), PreviousInactivityTag);
            CurrentInactivitySequence = PreviousInactivitySequence;
            CurrentInactivityStartDelay = PreviousInactivityStartDelay;
            // The same 0-to-10 rule as in StartInactivitySequence, so a saved immediate prompt
            // does not repeat with no gap on later restarts.
            if (PreviousInactivityStartDelay == 0)
            {
                CurrentInactivityStartDelay = 10;
            }

            CurrentInactivityTag = PreviousInactivityTag;
        }

        /// <summary>
        /// Stops the current prompt, runs its kill method and clears all current prompt fields back
        /// to the "Nothing" state. The previous-prompt snapshot is left intact.
        /// </summary>
        protected void KillInactivitySequence()
        {
            if (CurrentInactivityTag != "Nothing")
            {
                GameCoroutineService.KillAll(CurrentInactivityTag);
            }

            if (CurrentKillMethod != null)
            {
                CurrentKillMethod();
                CurrentKillMethod = null;
            }

            CurrentInactivityTag = "Nothing";
            CurrentInactivityStartDelay = 0;
            CurrentInactivitySequence = null;
            CurrentDelay = Time.time;
        }

        /// <summary>
        /// Registers its own kill method, waits startDelay seconds, then plays the pull-the-crank
        /// narration.
        /// </summary>
        protected IEnumerator<float> PullTheCrankPrompt(float startDelay)
        {
            CurrentKillMethod = PullTheCrankKillMethod;
            yield return GameCoroutineService.WaitForSeconds(startDelay);
            GameAudioService.Play(Settings.NarratorVoKeys.PullTheCrankToPlayANewWord);

            // Only delayed runs count as inactivity prompts. The event carries CurrentDelay in
            // milliseconds, so a last reset at Time.time 12.5 is logged as 12500.
            if (startDelay > 0)
            {
                var curRead = $"IP_{Settings.NarratorVoKeys.PullTheCrankToPlayANewWord}";

                var ipEvent = new InactivityPromptEvent(curRead, (long) (CurrentDelay * 1000));
                LearningAnalyticsService.AddAnalyticsEvent(ipEvent);
            }
        }

        protected void PullTheCrankKillMethod()
        {
            GameAudioService.Stop(Settings.NarratorVoKeys.PullTheCrankToPlayANewWord);
        }

        private IPromise SetupBackButton()
        {
            // The pause menu is attached to the scene root's transform, and its four buttons are
            // wired only after Initialize resolves.
            return BackButton.Initialize(MenuType.FullGameCanvasMenu, Entity.Scene.GameObject.transform)
                .Then(() =>
                {
                    BackButton.BackButtonSelected += OnPause;
                    BackButton.CancelButtonSelected += OnResumeCancelButton;
                    BackButton.NoButtonSelected += OnResumeNoButton;
                    BackButton.YesButtonSelected += OnQuit;
                });
        }

        private IPromise InitializeWorldController()
        {
            return WorldController.Setup(transform, GameWorldData, Entity.Scene, ContentSet, Settings.ColorsBlacklist);
        }

        /// <summary>
        /// Rebuilt from the component's child animators every time OnPause runs.
        /// </summary>
        protected List<Animator> AnimatorsToPause = new List<Animator>();

        /// <summary>
        /// Pauses the game. Only animators that are enabled at this moment are disabled and
        /// remembered, so ResumeFunctions re-enables exactly those and leaves animators that were
        /// already off alone.
        /// </summary>
        protected void OnPause()
        {
            AnimatorsToPause = GetComponentsInChildren<Animator>().ToList();
            LearningAnalyticsService.LogPause(true);
            _isPaused = true;
            // This is cleared so that a pause from the menu is treated as manual.
            // OnApplicationPause sets the flag to true again after calling this method.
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
        /// Quitting from the menu ends the game with the Quit end type, going through GameEnd.
        /// </summary>
        protected void OnQuit()
        {
            GameEnd(new GameEndedEventArgs(GameEndType.Quit));
        }

        List<Animator> _animatorsToResume = new List<Animator>();
        /// <summary>
        /// Undoes OnPause in matching order: analytics, flags, remembered animators, audio, world
        /// controller, coroutines and tweens.
        /// </summary>
        void ResumeFunctions()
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
            WorldController?.Resume();
            GameCoroutineService.ResumeAll();
            DOTween.PlayAll();
        }

        private float _backgroundTime;

        private bool _isPaused = false;

        private bool _autoPaused = false;

        /// <summary>
        /// Unity application pause message. The game pauses only if it was not already paused, and
        /// it resumes on return only if this message caused the pause. A menu the player opened
        /// stays open after the app comes back.
        /// </summary>
        protected void OnApplicationPause(bool isPausing)
        {
            if (isPausing && !_isPaused)
            {
                OnPause();
                _autoPaused = true;
            }
            else if (!isPausing && _autoPaused)
            {
                ResumeFunctions();
            }
        }

        protected void OnApplicationFocus(bool focus)
        {
            LearningAnalyticsService.LogFocus(focus);
        }

        protected IPromise HideLoadingScreen()
        {
            _loadingScreenService.ShowScreen(false);
            return Promise.Resolved();
        }

        /// <summary>
        /// ScoreService must have been set by the subclass, because both the end-activity payload
        /// and the level score are read from it. After the session service is told the game has
        /// ended, Dispose stops coroutines and removes handlers.
        /// </summary>
        protected void GameEnd(GameEndedEventArgs quitArgs)
        {
            var endActivityData = new AdaptiveScoringDataPayload<SoundBlasterEndActivityDataPayload>(ScoreService.EndActivityData);
            Debug.Log("End Activity Request: " + JsonService.Serialize(endActivityData));

            LearningAnalyticsService.LogEndActivity(quitArgs.EndType, ScoreService.LevelScore);
            _gameSessionService.EndGame(quitArgs, endActivityData, ScoreService.LevelScore);
            Dispose();
            Debug.Log("Game is ending here");
        }

        /// <summary>
        /// Kills the current prompt tag and the fixed coroutine tags, then removes the same ten
        /// handlers SetupWorldController added. WorldController must already be assigned, or these
        /// removals throw.
        /// </summary>
        public virtual void Dispose()
        {
            GameCoroutineService.KillAll(CurrentInactivityTag);
            GameCoroutineService.KillAll("MasterSoundBlasterCoreCoroutine");
            GameCoroutineService.KillAll("HelpingHandFollow");
            GameCoroutineService.KillAll("MSBWaitForSound");
            GameCoroutineService.KillAll("SoundRoundActions");

            WorldController.BlurtDragged -= OnBlurtDragged;
            WorldController.LeverDragged -= OnLeverDragged;
            WorldController.SubmitButtonClicked -= OnSubmitButtonClicked;
            WorldController.WordCardClicked -= OnWordCardClicked;
            WorldController.LeverClicked -= OnLeverClicked;
            WorldController.ShelfClicked -= OnShelfClicked;
            WorldController.CubbyClicked -= OnCubbyClicked;
            WorldController.Slot1Clicked -= OnSlot1Clicked;
            WorldController.Slot2Clicked -= OnSlot2Clicked;
            WorldController.Slot3Clicked -= OnSlot3Clicked;
        }

        /// <summary>
        /// Reads the phonemes in the three boombox slots. With allowEmpties, the array always has 3
        /// entries, and an empty slot gives an empty string. Without it, empty slots are skipped.
        /// For slots holding a, nothing and t, the result is ["a","","t"] or ["a","t"], and with
        /// includeSlashes each entry looks like "/a/".
        /// </summary>
        protected string[] GetSelectedValue(bool allowEmpties = true, bool includeSlashes = false)
        {
            if (allowEmpties)
            {
                if (includeSlashes)
                {
                    return new[]
                    {
                        WorldController.BoomBox.BlurtInSlot[0] != null
                            ? "/" + WorldController.BoomBox.BlurtInSlot[0].Phoneme + "/"
                            : string.Empty,
                        WorldController.BoomBox.BlurtInSlot[1] != null
                            ? "/" + WorldController.BoomBox.BlurtInSlot[1].Phoneme + "/"
                            : string.Empty,
                        WorldController.BoomBox.BlurtInSlot[2] != null
                            ? "/" + WorldController.BoomBox.BlurtInSlot[2].Phoneme + "/"
                            : string.Empty,
                    };
                }
                else
                {
                    return new[]
                    {
                        WorldController.BoomBox.BlurtInSlot[0] != null
                            ? WorldController.BoomBox.BlurtInSlot[0].Phoneme
                            : string.Empty,
                        WorldController.BoomBox.BlurtInSlot[1] != null
                            ? WorldController.BoomBox.BlurtInSlot[1].Phoneme
                            : string.Empty,
                        WorldController.BoomBox.BlurtInSlot[2] != null
                            ? WorldController.BoomBox.BlurtInSlot[2].Phoneme
                            : string.Empty,
                    };
                }
            }
            else
            {
                var blurts = new List<string>();
                // Slots are read by index 0 to 2, so BlurtInSlot must have at least three entries.
                for (int x = 0; x < 3; x++)
                {
                    if (WorldController.BoomBox.BlurtInSlot[x] != null)
                    {
                        if (!includeSlashes)
                        {
                            blurts.Add(WorldController.BoomBox.BlurtInSlot[x].Phoneme);
                        }
                        else
                        {
                            blurts.Add("/" + WorldController.BoomBox.BlurtInSlot[x].Phoneme + "/");
                        }
                    }
                }

                var blurtsArray = new string[blurts.Count];
                blurts.CopyTo(blurtsArray);

                return blurtsArray;
            }
        }

        [CanBeNull]
        protected string GetSelectedValue(int slot, bool includeSlashes = false)
        {
            if (!includeSlashes)
            {
                return WorldController.BoomBox.BlurtInSlot[slot] != null
                    ? WorldController.BoomBox.BlurtInSlot[slot].Phoneme
                    : "";
            }
            else
            {
                return WorldController.BoomBox.BlurtInSlot[slot] != null
                    ? "/" + WorldController.BoomBox.BlurtInSlot[slot].Phoneme + "/"
                    : "";
            }
        }

        protected abstract void OnBlurtDragged(object sender, DraggableEventArgs args);

        protected abstract void OnLeverDragged(object sender, DraggableEventArgs args);

        protected abstract void OnSubmitButtonClicked(object sender, ClickableEventArgs args);

        protected abstract void OnWordCardClicked(object sender, ClickableEventArgs args);

        protected abstract void OnLeverClicked(object sender, ClickableEventArgs args);

        protected abstract void OnShelfClicked(object sender, ClickableEventArgs args);

        protected abstract void OnCubbyClicked(object sender, ClickableEventArgs args);

        protected abstract void OnSlot1Clicked(object sender, ClickableEventArgs args);

        protected abstract void OnSlot2Clicked(object sender, ClickableEventArgs args);

        protected abstract void OnSlot3Clicked(object sender, ClickableEventArgs args);

        /// <summary>
        /// Classifies a drag for answer-change analytics. Slots 0 to 2 are the three answer slots,
        /// and any other index is outside them. Slot to slot gives Replace, outside into a slot
        /// gives Insert, slot to outside gives Delete, and outside to outside gives Replace. For
        /// example, source 4 and destination 1 gives Insert.
        /// </summary>
        protected AnswerChangeEvent.EventType GetEventType(int sourceSlot, int destinationSlot)
        {
            switch (destinationSlot)
            {
                case 0:
                case 1:
                case 2:
                    switch (sourceSlot)
                    {
                        //Replace
                        case 0:
                        case 1:
                        case 2:
                            return AnswerChangeEvent.EventType.Replace;
                        default:
                            return AnswerChangeEvent.EventType.Insert;
                    }

                // Cases 3 to 5 share the default branch, so any destination above 2, or a negative
                // one, is handled the same way.
                case 3:
                case 4:
                case 5:
                default:
                    switch (sourceSlot)
                    {
                        case 0:
                        case 1:
                        case 2:
                            return AnswerChangeEvent.EventType.Delete;
                        default:
                            return AnswerChangeEvent.EventType.Replace;
                    }
            }
        }

        /// <summary>
        /// Only the ambient mode and color are saved, for ResetLighting to restore; intensity and
        /// reflection changes made by ApplyBaseLightSettings are not saved.
        /// </summary>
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
        /// colorHex is given without the leading "#", which is added here, so "E2E2E2" is parsed as
        /// "#E2E2E2". On a parse failure an error is logged, and the lighting is still applied with
        /// whatever value the parse left in color.
        /// </summary>
        protected void SetAmbientLighting(string colorHex, AmbientMode ambientMode = AmbientMode.Flat)
        {
            Color color; color = default;
            if (ColorUtility.TryParseHtmlString("#" + colorHex, out color))
            {
            }
            else
            {
                Debug.LogError("Failed to parse hex color: " + colorHex);
            }
            SetAmbientLighting(color, ambientMode);
        }

        private void ResetLighting()
        {
            RenderSettings.ambientMode = _prevAmbientMode;
            RenderSettings.ambientLight = _prevAmbientColor;
        }

        AmbientMode _prevAmbientMode;
        Color _prevAmbientColor;

        /// <summary>
        /// Clears reflections and sets flat black ambient light at zero intensity.
        /// ApplyCustomLightSettings then runs next in the setup chain and replaces the ambient
        /// color.
        /// </summary>
        private IPromise ApplyBaseLightSettings()
        {
            RenderSettings.customReflection = null;
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = Color.black;
            RenderSettings.ambientIntensity = 0;
            RenderSettings.reflectionIntensity = 0;
            return Promise.Resolved();
        }

        private IPromise ApplyCustomLightSettings()
        {
            SetAmbientLighting("E2E2E2", AmbientMode.Flat);         
            return Promise.Resolved();
        }
    }
}
