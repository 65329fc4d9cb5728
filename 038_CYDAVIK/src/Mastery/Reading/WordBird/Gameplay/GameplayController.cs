using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using CYDAVIK.Mastery.Reading.WordBird.GameData;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld.Data;
using CYDAVIK.Mastery.Reading.WordBird.Inactivity;
using CYDAVIK.Mastery.Reading.WordBird.PlayerData;
using CYDAVIK.Mastery.Reading.WordBird.Touches;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using IContainer = CYDAVIK.KrakenIoc.Core.V1.Interfaces.IContainer;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.WordBird.Gameplay
{
    internal abstract class GameplayController<TData> : EntityComponent<TData> where TData:IGameplaySettings
    {
        [Inject] protected IContainer Container { get; private set; }
        [Inject] protected IPlayerDataService PlayerDataService { get; private set; }
        [Inject] protected IContentLoadingService ContentLoadingService { get; private set; }
        [Inject] protected IGameSoundBankLocator GameSoundBankLocator { get; private set; }
        [Inject] protected IGameAudioService GameAudioService { get; private set; }
        [Inject] protected IWaitPromiseService WaitPromiseService { get; private set; }
        [Inject] private IGameSessionService _gameSessionService;
        [Inject] private IGameDataService _gameDataService;
        [Inject] private IContentFactory _contentFactory;
        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;
        [Inject] private IGameActivityService _gameActivityService;
        [Inject] protected IJsonService _jsonService;
        [Inject] protected IInjector _injector;
        [Inject] protected IWordBirdTileFactory _tileFactory;
        [Inject] private ILoadingScreenService _loadingScreenService;
        [Inject] protected ICameraVectorResolver _cameraVectorResolver;
        [Inject] protected LearningAnalytics.Interfaces.ILearningAnalyticsService _learningAnalyticsService;
        [Inject] protected BackButton.IBackButtonService BackButton { get; private set; }
        
        [Inject] protected LearningAnalytics.Interfaces.ILearningAnalyticsService LearningAnalyticsService { get; private set; }

        [Inject] protected IGameCoroutineService GameCoroutineService { get; private set; }
        [Inject] protected ILookAtService LookAtService;
        protected IContentSetPayload ContentSet { get; private set; }
        protected GameWorldData GameWorldData { get; private set; }
        protected IGameWorldController WorldController { get; private set; }
        protected IScoreService ScoreService { get; set; }
        protected IWordBirdInactivityService GameInactivityService = new WordBirdInactivityService();
        
        protected TileSetupInfo TileSetupInfo;
        protected List<string> TileMaterialNames;
        private List<string> FailedMaterials;
        protected string CurrentRoundMaterial;
        protected List<Animator> AnimatorsToPause = new List<Animator>();
        private List<Animator> _animatorsToResume = new List<Animator>();
        
        private float _backgroundTime;
        private AmbientMode _prevAmbientMode;
        private Color _prevAmbientColor;
        
        private bool _isPaused;
        private bool _autoPaused;
        protected abstract IPromise PlayLevelIntroSequence();
        protected abstract IPromise PlayLevelOutroSequence(bool isSuccess);
        protected abstract IEnumerator<float> LevelOutroSequence(bool isSuccess);
        protected abstract IPromise PlayRoundIntroSequence();
        protected abstract IPromise PlayQuestionSequence();
        protected abstract void OnDoneButtonClicked(object sender, ClickableEventArgs args);
        protected abstract void OnPendulumClicked(object sender, ClickableEventArgs args);
        protected abstract void OnPendulumDragged(object sender, DraggableEventArgs args);
        protected abstract void OnSliderDragged(object sender, DraggableEventArgs args);
        protected abstract void OnChickadeeClicked(object sender, ClickableEventArgs args);
        protected abstract void OnCuckooClicked(object sender, ClickableEventArgs args);
        protected abstract void OnGroundClicked(object sender, ClickableEventArgs args);
        protected abstract void OnSlot1Clicked(object sender, ClickableEventArgs args);
        protected abstract void OnSlot2Clicked(object sender, ClickableEventArgs args);
        protected abstract void OnSlot3Clicked(object sender, ClickableEventArgs args);
        
        public override void Setup(TData entityComponentSettings)
        {
            base.Setup(entityComponentSettings);
            SetupAsync();
        }

        private IPromise SetupAsync()
        {
            ContentSet = Entity.Scene.ScenePayload.ContentSets[0];
            var setupPromises = new List<System.Func<IPromise>>
            {
                SavePreviousLightingSettings,
                ApplyBaseLightSettings,
                SetupWorldData,
                SetupWorldController,
                SetupSounds,
                SetupBackButton,
                SetupInactivityService,
                LoadTileInfo,
                ResetForLevel,
                PlayLevelIntroSequence,
                TryStartNextRound,
                HideLoadingScreen
            };
            return setupPromises.Sequence();
        }

        private IPromise SetupBackButton()
        {
            return BackButton.Initialize(MenuType.Short, Entity.Scene.GameObject.transform).Then(() =>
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

        protected void OnPause()
        {
            AnimatorsToPause = GetComponentsInChildren<Animator>().ToList();
            LearningAnalyticsService.LogPause(true);
            LookAtService.IsPaused = true;
            
            _isPaused = true;
            _autoPaused = false;
            _animatorsToResume.Clear();
            foreach (var anim in AnimatorsToPause)
            {
                if (!anim.enabled)
                {
                    continue;
                }

                anim.enabled = false;
                _animatorsToResume.Add(anim);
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
        
        private void ResumeFunctions()
        {
            LearningAnalyticsService.LogPause(false);
            LookAtService.IsPaused = false;
            
            _isPaused = false;
            _autoPaused = false;
            foreach (var anim in _animatorsToResume)
            {
                anim.enabled = true;
            }
            _animatorsToResume.Clear();
            GameAudioService.ResumeAll();
            WorldController?.Resume();
            GameCoroutineService.ResumeAll();
            DOTween.PlayAll();
        }
        
        private IPromise SavePreviousLightingSettings()
        {
            _prevAmbientMode = RenderSettings.ambientMode;
            _prevAmbientColor = RenderSettings.ambientLight;

            return Promise.Resolved();
        }
        
        // Sets the ambient lighting to be for the activity
        private void SetAmbientLighting(Color lightColor, AmbientMode ambientMode = AmbientMode.Flat)
        {
            RenderSettings.ambientLight = lightColor;
            RenderSettings.ambientMode  = ambientMode;
        }
        protected void SetAmbientLighting(string colorHex, AmbientMode ambientMode = AmbientMode.Flat)
        {
            if (!ColorUtility.TryParseHtmlString("#" + colorHex, out var color)) {
                Debug.LogError("Failed to parse hex color: " + colorHex);
            }
            
            SetAmbientLighting(color, ambientMode);
        }
        
        private void ResetLighting()
        {
            RenderSettings.ambientMode  = _prevAmbientMode;
            RenderSettings.ambientLight = _prevAmbientColor;
        }
        
        private IPromise ApplyBaseLightSettings()
        {
            RenderSettings.customReflection = null;
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = Color.black;
            RenderSettings.ambientIntensity = 0;
            RenderSettings.reflectionIntensity = 0;
            
            return Promise.Resolved();
        }

        protected IPromise HideLoadingScreen()
        {
            _loadingScreenService.ShowScreen(false);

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
            _injector.Inject(TileSetupInfo);
            
            TileSetupInfo.Init(transform);
            _tileFactory.Setup(TileSetupInfo);
            
            TileMaterialNames = TileSetupInfo.MaterialsMap.Entries.Select(materialInfo => materialInfo.Key).ToList();
            TileMaterialNames.Shuffle();

            return Promise.Resolved();
        }

        protected string TryToGetTileMaterial()
        {            
            return CurrentRoundMaterial;
        }

        protected void SetCurrentRoundMaterial()
        {
            if (PlayerDataService.CurrentRoundIndex >= TileMaterialNames.Count)
            {
                CurrentRoundMaterial = GetFailedMaterial();
                return;
            }

            CurrentRoundMaterial = TileMaterialNames[PlayerDataService.CurrentRoundIndex];
        }
        
        protected void AddFailedMaterial(string materialName)
        {
            FailedMaterials.Add(materialName);
        }
        
        private string GetFailedMaterial()
        {
            if (FailedMaterials.Count > 0)
            {
                var word = FailedMaterials[0];
                FailedMaterials.RemoveAt(0);

                return word;
            }

            return "";
        }
        
        private IPromise SetupWorldData()
        {
            return ContentLoadingService.LoadAndDeserializeJson<GameWorldData>(ContentSet, Settings.GameWorldDataName)
                .Chain(SetGameWorldData);
        }
        
        private IPromise SetGameWorldData(GameWorldData worldData)
        {
            GameWorldData = worldData;
            return Promise.Resolved();
        }
        
        protected virtual IPromise SetupWorldController()
        {
            WorldController = Container.Resolve<IGameWorldController>();
            var requestPromises = new List<System.Func<IPromise>>
            {
                () => WorldController.Setup(transform, GameWorldData, Entity.Scene, ContentSet),
                () =>
                {
                    WorldController.HomeButtonClicked += OnHomeButtonClicked;
                    WorldController.DoneButtonClicked += OnDoneButtonClicked;

                    WorldController.PendulumDragged += OnPendulumDragged;
                    WorldController.SliderDragged += OnSliderDragged;
                    
                    WorldController.PendulumClicked += OnPendulumClicked;
                    WorldController.ChickadeeClicked += OnChickadeeClicked;
                    WorldController.CuckooClicked += OnCuckooClicked;
                    WorldController.GroundClicked += OnGroundClicked;
                    
                    WorldController.Slot1Clicked += OnSlot1Clicked;
                    WorldController.Slot2Clicked += OnSlot2Clicked;
                    WorldController.Slot3Clicked += OnSlot3Clicked;
                    
                    return Promise.Resolved();
                }
            };
            return requestPromises.Sequence();
        }
        
        private IPromise SetupSounds()
        {
            var payloads = new List<IPromise>();
            foreach (var soundBankKey in Settings.SoundBankKeys)
            {
                var payload = ContentSet.FindByName(soundBankKey);
                if (payload == null)
                {
                    var errorMessage = $"Could not find soundbank payload with name: {soundBankKey}";
                    LogService.Fatal(errorMessage);
                    return Promise.Failed(new System.Exception(errorMessage));
                }

                GameSoundBankLocator.CacheContentItem(soundBankKey, payload);
                payloads.Add(GameSoundBankLocator.LoadBank(soundBankKey));
            }

            if (payloads.Count == 0)
            {
                return Promise.Resolved();
            }

            return payloads.All();
        }
        
        private IPromise SetupLevelData()
        {
            return ContentLoadingService.LoadAndDeserializeJson<LevelDataPayload>(ContentSet, Settings.LevelDataName)
                .Chain(_gameDataService.SetLevelData);
        }
        
        protected virtual IPromise SetupInactivityService()
        {
            _injector.Inject(GameInactivityService);
            GameInactivityService.Setup();
            GameInactivityService.WorldController = WorldController;
            
            return Promise.Resolved();
        }
        
        protected virtual IPromise ResetForLevel()
        {
            PlayerDataService.ResetForLevel();
            FailedMaterials = new List<string>();
            
            return Promise.Resolved();
        }
        
        protected IPromise TryStartNextRound()
        {
            if (WorldController.ScoreTree.WordsEarnedAtMax() || !PlayerDataService.TryProceedToNextRound()) {
                bool endGame = WorldController.ScoreTree.WordsEarnedAtMax();
                GameCoroutineService.Run(LevelOutroSequence(endGame));
                return Promise.Resolved();
            }
            
            return ResetForRound().Chain(PlayRoundIntroSequence);
        }
        
        protected virtual IPromise ResetForRound()
        {
            PlayerDataService.ResetForRound();
            ScoreService.ResetForRound();
            SetCurrentRoundMaterial();
            
            return Promise.Resolved();
        }
        
        private void OnHomeButtonClicked(object sender, ClickableEventArgs args)
        {
            GameEnd(false);
        }
        
        protected void GameEnd(bool isSuccess)
        {
            var wrappedEndActivityData = new AdaptiveScoringDataPayload<WordBirdEndActivityDataPayload>(ScoreService.EndActivityData);
#if DEVELOPMENT_BUILD || UNITY_EDITOR
            Debug.Log($"End Activity Request: {_jsonService.Serialize(wrappedEndActivityData)}");
#endif
            var gameEndType = isSuccess ? GameEndType.Success : GameEndType.Failure;
            LearningAnalyticsService.LogEndActivity(gameEndType, ScoreService.LevelScore);
            _gameSessionService.EndGame(new GameEndedEventArgs(gameEndType), wrappedEndActivityData, ScoreService.LevelScore);

            Dispose();
            Debug.Log("Game is ending here");
        }
        
        protected void OnApplicationFocus(bool focus)
        {
            LearningAnalyticsService.LogFocus(focus);
        }
        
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

        public virtual void Dispose()
        {
            WorldController.HomeButtonClicked -= OnHomeButtonClicked;
            WorldController.DoneButtonClicked -= OnDoneButtonClicked;

            WorldController.ChickadeeClicked -= OnChickadeeClicked;
            WorldController.PendulumClicked -= OnPendulumClicked;
            WorldController.PendulumDragged -= OnPendulumDragged;
            WorldController.SliderDragged -= OnSliderDragged;
            WorldController.CuckooClicked -= OnCuckooClicked;
            WorldController.GroundClicked -= OnGroundClicked;
            
            WorldController.Slot1Clicked -= OnSlot1Clicked;
            WorldController.Slot2Clicked -= OnSlot2Clicked;
            WorldController.Slot3Clicked -= OnSlot3Clicked;
            GameCoroutineService.KillAll("ChickIdleBreak");
            GameCoroutineService.KillAll("SliderLerp");
            GameCoroutineService.KillAll("WordBirdWA1Sequence");
            GameCoroutineService.KillAll("WordBirdWA2Sequence");
            GameCoroutineService.KillAll("WB_TileMorph");
            GameCoroutineService.KillAll("WB_DelayedSound");
            GameCoroutineService.KillAll("WB_Tile_Blend");
            GameCoroutineService.KillAll("WB_spotlight_Lerp");
            GameCoroutineService.KillAll("WB_Tile_IdleBreak");
            GameCoroutineService.KillAll("WB_WA2_Tutorial");
            GameCoroutineService.KillAll("WB_WaitForSound");
            
            ResetLighting();
        }
    }
}
