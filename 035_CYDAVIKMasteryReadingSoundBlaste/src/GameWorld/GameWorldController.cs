/*
 * Builds the 3D play area for a phoneme activity and then serves as the single access point that
 * gameplay code uses to work with it. Setup stores the scene inputs and runs a fixed chain of
 * promise-returning steps. Those steps load the camera, shadows, boombox, sound sheet, word card,
 * blurt prefabs, materials, walk styles and animations, and then create the pools of blurt
 * characters. Later steps read fields that earlier steps set, so the order of the chain matters.
 * Afterwards the controller re-raises events from the boombox, word card and blurt group through
 * its own events. It also moves the active blurts by projecting screen points onto each blurt's
 * default plane, leaving most group behaviour to the boombox and the blurt group controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.SoundBlaster.Blurts;
using IBlurtFactory = CYDAVIK.Mastery.Reading.SoundBlaster.Blurts.IBlurtFactory;
using CYDAVIK.Mastery.Reading.SoundBlaster.Boombox;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld.Data;
using CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData;
using CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet;
using CYDAVIK.Mastery.Reading.SoundBlaster.Touches;
using CYDAVIK.Mastery.Reading.SoundBlaster.WordCard;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld
{
    // ReSharper disable AccessToModifiedClosure
    internal class GameWorldController : IGameWorldController
    {
        /// <summary>
        /// The IoC container fills these services through [Inject]. Nothing in this class assigns
        /// them, so Setup and every public method assume injection has already happened.
        /// </summary>
        [Inject] private ILogService _logService = default;
        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory = default;
        [Inject] private IMvcFactory _mvcFactory = default;
        [Inject] private ICameraVectorResolver _cameraVectorResolver = default;
        [Inject] private IGameAudioService _gameAudioService = default;
        [Inject] private IContainer _container = default;
        [Inject] private IContentLoadingService _contentLoadingService = default;
        [Inject] private Ui.Clickables.IClickableFactory _clickableFactory = default;
        [Inject] private IShadowFactory _shadowFactory = default;
        [Inject] private IWalkerFactory _walkerFactory = default;
        [Inject] private IRandomizedAnimationFactory _randomAnimationFactory = default;
        [Inject] private ILookAtTargetFactory _lookAtTargetFactory = default;
        [Inject] private IWaitPromiseService _waitPromiseService = default;
        [Inject] protected IPlayerDataService PlayerDataService { get; private set; }
        [Inject] protected IGameCoroutineService _gameCoroutineService = default;
        [Inject] private IReadingActivityService _activityService = default;
        [Inject] private IHelpingHandService _helpingHand = default;

        /// <summary>
        /// This scene state is stored by Setup and stays null until Setup runs.
        /// </summary>
        private Transform _transform;
        private GameWorldData _data;
        private IScene _scene;
        private IContentSetPayload _contentSet;
        private IBoomboxController _boombox;
        private string[] _colorsBlacklist;

        /// <summary>
        /// The factory is resolved in CompleteSetupBlurts and disposed by the last setup step. Only
        /// the setup chain uses it.
        /// </summary>
        private IBlurtFactory _blurtFactory;
        private IBlurtsGroupController _blurtsGroup;
        /// <summary>
        /// The active blurts, sized to ActiveBlurtCount by AddTestBlurts. Entries stay null until
        /// GrabNewBlurtsFromDome fills them, and DiscardBlurtsInUse sets them back to null.
        /// </summary>
        private IBlurtController[] _tempBlurtsList;
        /// <summary>
        /// Gameplay blurts that were not set aside as cubby replacements.
        /// </summary>
        private IBlurtController[] _domeBlurtsList;
        private IBlurtController[] _introBlurtsList;
        private IBlurtController[] _soundSheetBlurtsList;

        /// <summary>
        /// Every (offset + 3)-th gameplay blurt when ActiveBlurtCount is not 3.
        /// GrabNewBlurtsFromDome reads it by the boombox's CurrentCubbyIndex.
        /// </summary>
        private IBlurtController[] _cubbyBlurtsList;

        /// <summary>
        /// One transform per StartingPositionPaths entry. SetBlurtStartingPositions passes them to
        /// the blurt group.
        /// </summary>
        private Transform[] _blurtStartPoints;

        private IClickableController _homeButton = default;

        private MaterialDictionary _blurtMaterialsMap = default;

        /// <summary>
        /// Fetched lazily on the first call to WalkBlurtsToRestPositions and reused after that.
        /// </summary>
        private Renderer _blurtRestRegionRenderer = default;

        public GameWorldData Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Holds the clip length of the last sound played by WaitForSound. WaitForAdditionalTime
        /// subtracts it from its wait.
        /// </summary>
        public float SoundTimeWaited { get; set; }

        /// <summary>
        /// Taken from DragOffsetInInches and added as-is to every screen position while a blurt is
        /// dragged.
        /// </summary>
        private Vector2 _dragOffset;
        public Transform BlurtDragZDummy { get; private set; }
        public Transform LeftBlurtCollider { get; private set; }
        public Transform RightBlurtCollider { get; private set; }
        public Transform ScoreCardScene { get; private set; }
        /// <summary>
        /// One spawn transform per sound-sheet blurt, filled by GenerateSoundSheetBlurts.
        /// </summary>
        public Transform[] SoundSheetBlurtSpawnLocation { get; private set; }

        public Transform SceneTransform
        {
            get
            {
                return _scene.GameObject.transform;
            }
        }

        public IBoomboxController BoomBox
        {
            get
            {
                return _boombox;
            }
        }

        public IBlurtController[] SoundSheetBlurts
        {
            get
            {
                return _soundSheetBlurtsList;
            }
        }

        public ISoundSheetController SoundSheet
        {
            get
            {
                return _soundSheet;
            }
        }

        public IWordCardController WordCard
        {
            get
            {
                return _wordCard;
            }
        }

         private ISoundSheetController _soundSheet;

         private IWordCardController _wordCard;

        private Camera _camera;

        public DeletionGameplaySettings Settings { get; set; }

        /// <summary>
        /// Returns the live array rather than a copy, so callers see the changes made later by
        /// GrabNewBlurtsFromDome and DiscardBlurtsInUse.
        /// </summary>
        public IBlurtController[] GetDefaultBlurtsArray
        {
            get
            {
                return _tempBlurtsList;
            }
        }

        public IBlurtController[] GetDomeBlurtsArray
        {
            get
            {
                return _domeBlurtsList;
            }
        }

        public IBlurtController[] GetIntroBlurtsArray
        {
            get
            {
                return _introBlurtsList;
            }
        }

        /// <summary>
        /// Setup assigns each of these events a no-op handler. That lets the forwarding methods
        /// raise them without a null check, but it also replaces any handler that was subscribed
        /// before Setup ran.
        /// </summary>
        public event ClickableEventHandler HomeButtonClicked;

        public event ClickableEventHandler SubmitButtonClicked;
        public event ClickableEventHandler WordCardClicked;

        public event DraggableEventHandler BlurtDragged;

        public event ClickableEventHandler LeverClicked;

        public event DraggableEventHandler LeverDragged;

        public event ClickableEventHandler ShelfClicked;

        public event ClickableEventHandler CubbyClicked;

        public event ClickableEventHandler Slot1Clicked;

        public event ClickableEventHandler Slot2Clicked;

        public event ClickableEventHandler Slot3Clicked;

        public event BlurtStateChangedHandler BlurtStateChanged;

        public IHelpingHandService HelpingHand { get { return _helpingHand; } }

        public Camera GetMainCamera
        {
            get
            {
                return _camera;
            }
        }

        public  Transform BoomboxRestLocation
        { get; private set;}

        private GameObject _levelEndAreaGo;

        /// <summary>
        /// Call this before any other member. It stores its arguments and resets the events. The
        /// returned promise settles when the setup chain settles, or fails through OnSetupException
        /// if the camera is missing.
        /// </summary>
        public IPromise Setup(Transform transform, GameWorldData data, IScene scene, IContentSetPayload contentSet, string[] colorsBlacklist)
        {
            _transform = transform;
            _data = data;
            _scene = scene;
            _contentSet = contentSet;
            _colorsBlacklist = colorsBlacklist;

            BlurtDragged = (x, y) => { };
            LeverDragged = (x, y) => { };
            BlurtStateChanged = (x, y) => { };

            HomeButtonClicked = (x, y) => { };
            SubmitButtonClicked = (x, y) => { };
            WordCardClicked = (x, y) => { };
            LeverClicked = (x, y) => { };
            ShelfClicked = (x, y) => { };
            CubbyClicked = (x, y) => { };
            Slot1Clicked = (x, y) => { };
            Slot2Clicked = (x, y) => { };
            Slot3Clicked = (x, y) => { };

            // Order dependencies: the word card attaches under the boombox, and SetupBlurts needs
            // the material map. The Generate steps need the factory created in SetupBlurts,
            // SetupIntroBlurts calls into the boombox, and the factory is disposed only after
            // every step that uses it.
            var gatingPromises = new Func<IPromise>[]
            {
                ValidateData,
                SetupCameras,
                SetupShadowFactory,
                SetupReferences,
                SetupBoombox,
                SetupSoundSheet,
                SetupWordCard,
                SetupBlurtDragZ,
                SetupBlurtMaterials,
                SetupBlurts,
                SetupLookAtFactory,
                SetupPathing,
                SetupRandomAnimation,
                AddTestBlurts,
                SetupGameplayBlurts,
                SetupIntroBlurts,
                SetupSoundSheetBlurt,
                DisposeBlurtFactory
            };

            // This runs synchronously before any step, so the helping-hand scale is set even if a
            // later step fails.
            this.HelpingHand.SetScaleOffset(new Vector3(0.5f, 0.5f, 0.5f));

            // The steps are passed as functions, not called here, so each one runs only when
            // Sequence reaches it and can read what the steps before it stored.
            return new Promise().Sequence(gatingPromises);
        }

        private IPromise ValidateData()
        {
            return Promise.Resolved();
        }

        private IPromise SetupCameras()
        {
            // The camera is looked up by path under the world root. A null result ends setup with
            // a failed promise from OnSetupException.
            var cameraTransform = _transform.GetChild(_data.CameraPath, true);

            if (cameraTransform == null)
            {
                return OnSetupException("Camera transform not found. Exiting.");
            }

            _camera = cameraTransform.GetComponent<Camera>();

            return Promise.Resolved();
        }

        private IPromise SetupBoombox()
        {
            // Instantiates the boombox prefab and then wires it in CompleteSetupBoombox.
            return _contentLoadingService
                .CreateEntity(_scene, _data.BoomBoxData.PrefabKey)
                .Chain(CompleteSetupBoombox);
        }

        public void CancelHelpingHandMovement()
        {
           
        }

        private IPromise CompleteSetupBoombox(IEntity entity)
        {
            // Stores the rest location so other code can read it through BoomboxRestLocation.
            var boomboxModel = new BoomboxModel(_data.BoomBoxData.BoomBoxViewData);
            Transform restLocationTransform = _transform.GetChild(_data.BoomBoxData.RestLocation, true);
            BoomboxRestLocation = restLocationTransform;
              
            // SetParent with true keeps the world position. The next line then places the boombox
            // exactly on the rest marker.
            entity.Transform.SetParent(_scene.GameObject.transform, true);
            entity.Transform.position = restLocationTransform.position;

            var request = _unityMvcRequestFactory
                .Create()
                .WithRootGameObject(entity.GameObject)
                .WithModel(boomboxModel);

            // The MVC factory builds the controller, model and view from the root object and model
            // in the request.
            _boombox = _mvcFactory.Create<IBoomboxController, IBoomboxModel, IBoomboxView>(request);
            _boombox.SetTransform(entity.Transform);
            // Slots are set up before the events are wired. Each boombox event then goes to a
            // private handler that re-raises it on this controller.
            _boombox.SetupBlurtSlots();
            _boombox.ButtonClicked += OnSubmitButtonClicked;
            _boombox.LeverClicked += OnLeverClicked;
            _boombox.LeverDragged += OnLeverDragged;
            _boombox.ShelfClicked += OnShelfClicked;
            _boombox.CubbyClicked += OnCubbyClicked;
            _boombox.Slot1Clicked += OnSlot1Clicked;
            _boombox.Slot2Clicked += OnSlot2Clicked;
            _boombox.Slot3Clicked += OnSlot3Clicked;
            // Gives the boombox a back reference so it can reach the world controller's data and
            // camera.
            _boombox.WorldController = this;

            // The submit button starts disabled, and its view is updated to match.
            SetSubmitButtonEnabled(false, true);

            return Promise.Resolved();
        }

        private IPromise SetupWordCard()
        {
            return _contentLoadingService
                .CreateEntity(_scene, _data.WordCardData.PrefabKey)
                .Chain(CompleteSetupWordCard);
        }

        private IPromise CompleteSetupWordCard(IEntity entity)
        {
            var boomboxModel = new WordCardModel(_data.WordCardData.WordCardViewData);

            // This step needs _boombox, so it must run after SetupBoombox. The card is parented
            // under the boombox child at CardAttachPath, and its local position is then zeroed so
            // it sits on that attach point.
            entity.Transform.SetParent(_boombox.myTransform.GetChildGameObject(_boombox.View.CardAttachPath, true).transform);
            entity.Transform.localPosition = Vector3.zero;

            var request = _unityMvcRequestFactory
                .Create()
                .WithRootGameObject(entity.GameObject)
                .WithModel(boomboxModel);

            _wordCard = _mvcFactory.Create<IWordCardController, IWordCardModel, IWordCardView>(request);
            _wordCard.MyTransform = entity.Transform;
            _wordCard.CardClicked += OnWordCardClicked;
            _wordCard.WorldController = this;

            return Promise.Resolved();
        }

        private IPromise SetupSoundSheet()
        {
            return _contentLoadingService
                .CreateEntity(_scene, _data.SoundSheetData.PrefabKey)
                .Chain(CompleteSetupSoundSheet);
        }

        private IPromise CompleteSetupSoundSheet(IEntity entity)
        {
            var soundSheetModel = new SoundSheetModel(_data.SoundSheetData.SoundSheetViewData);

            var spawn = _transform.GetChild(_data.SoundSheetData.SpawnLocation, true);

            // The sheet is parented at its spawn marker with its world position kept, and
            // ResetTransform then places it relative to that parent.
            entity.Transform.SetParent(spawn, true);

            var request = _unityMvcRequestFactory
                .Create()
                .WithRootGameObject(entity.GameObject)
                .WithModel(soundSheetModel);


            _soundSheet = _mvcFactory.Create<ISoundSheetController, ISoundSheetModel, ISoundSheetView>(request);
            _soundSheet.WorldController = this;

            _soundSheet.ResetTransform();

            return Promise.Resolved();
        }

        private IPromise SetupBlurtDragZ()
        {
            // Only the z of this object is used. MoveBlurtToScreenPosProjectedOnDefaultPlane
            // forces dragged blurts to that depth.
            BlurtDragZDummy = _transform.GetChild(_data.BlurtDragZPositionObjectPath, true);

            return Promise.Resolved();
        }

        private IPromise SetupReferences()
        {
            // Unlike the camera, a null result for these paths is stored without a check.
            LeftBlurtCollider = _transform.GetChild(_data.LeftBlurtColliderPath, true);
            RightBlurtCollider = _transform.GetChild(_data.RightBlurtColliderPath, true);
            ScoreCardScene = _transform.GetChild(_data.ScoreCardScenePath, true);

            return Promise.Resolved();
        }

        private IPromise SetupShadowFactory()
        {
            // The factory gets the scene root first. The round and square shadow prefabs then load
            // in parallel, and each callback hands its prefab to the factory.
            _shadowFactory.Setup(_scene.GameObject.transform);

            var createShadowPromise = _contentLoadingService
                .CreateEntity(_scene, _data.RoundShadowPrefabKey)
                .Chain(OnRoundShadowCreated);

            var loadShadowPromise = _contentLoadingService
                .CreateEntity(_scene, _data.ShadowSquarePrefabKey)
                .Chain(OnSquareShadowLoaded);

            return PromiseUtilities.All(createShadowPromise, loadShadowPromise);
        }

        private IPromise OnRoundShadowCreated(IEntity entity)
        {
            _shadowFactory.SetRoundPrefab(entity.GameObject);

            return Promise.Resolved();
        }

        private IPromise OnSquareShadowLoaded(IEntity entity)
        {
            _shadowFactory.SetSquarePrefab(entity.GameObject);

            return Promise.Resolved();
        }

        private IPromise CompleteSetupShadowFactory(IEntity entity)
        {
            _shadowFactory.Setup(_scene.GameObject.transform);

            return Promise.Resolved();
        }


        private IPromise SetupBlurtMaterials()
        {
            // The map must be loaded before SetupBlurts, because CompleteSetupBlurts passes
            // _blurtMaterialsMap to the factory.
            return _contentLoadingService
                .LoadContentItem<MaterialDictionary>(_contentSet, _data.BlurtsData.MaterialsMapKey)
                .Chain(OnBlurtMaterialsLoaded);
        }

        private IPromise OnBlurtMaterialsLoaded(MaterialDictionary materialDictionary)
        {
            _blurtMaterialsMap = materialDictionary;
            return Promise.Resolved();
        }

        /// <summary>
        /// For each non-null active slot i, this assigns PlayerDataService.CurrentChoices[i] as the
        /// phoneme, so CurrentChoices must be at least as long as the filled slots. For example,
        /// key "blurt_" with phoneme "sh" gives SoundId "blurt_sh" and ElongatedSoundId
        /// "blurt_elongated_sh".
        /// </summary>
        public void SetBlurtPhonemes()
        {
            for (int i = 0; i < _tempBlurtsList.Length; i++)
            {
                if (_tempBlurtsList[i] != null)
                {
                    _tempBlurtsList[i].Phoneme = PlayerDataService.CurrentChoices[i];
                    _tempBlurtsList[i].SoundId = _data.BlurtPhonemeKey + _tempBlurtsList[i].Phoneme;
                    _tempBlurtsList[i].ElongatedSoundId = string.Format("{0}elongated_{1}", _data.BlurtPhonemeKey, _tempBlurtsList[i].Phoneme);
                }
            }
        }

        private IPromise SetupBlurts()
        {
            // Creates all blurt prefab entities and sets up the factory with them. The jump curve
            // is loaded afterwards, so it is assigned to a factory that is already set up.
            return _contentLoadingService
                .CreateEntities(_scene, _data.BlurtsData.PrefabKeys)
                .Chain(CompleteSetupBlurts)
                .Chain(() => _contentLoadingService.LoadContentItem<BlurtJumpCurve>(_contentSet, _data.BlurtsData.JumpCurveInfoKey))
                .Chain(OnJumpCurveLoaded);
        }

        private IPromise OnJumpCurveLoaded(BlurtJumpCurve jumpCurve)
        {
            _blurtFactory.DefaultJumpCurve = jumpCurve;
            return Promise.Resolved();
        }

        private IPromise CompleteSetupBlurts(IEntity[] entities)
        {
            // The factory comes from the container, so its own dependencies are injected there.
            _blurtFactory = _container.Resolve<IBlurtFactory>();


            // We need to cache the views as we need 
            // them to setup the blurts after this
            var blurts = new GameObject[entities.Length];

            for (int i = 0; i < entities.Length; i++)
            {
                var entity = entities[i];

                // Passing false keeps the prefab's local transform relative to the world root
                // instead of its world position.
                entity.Transform.SetParent(_transform, false);

                var gameObject = entity.GameObject;
                // The instances are kept inactive, so the loaded prefabs never show in the scene
                // themselves.
                gameObject.SetActive(false);

                blurts[i] = gameObject;
            }

            _blurtFactory.Setup(blurts, _transform, _blurtMaterialsMap, _colorsBlacklist);

            // The group controller also comes from the container. Its drag and state events are
            // re-raised through this controller's BlurtDragged and BlurtStateChanged.
            _blurtsGroup = _container.Resolve<IBlurtsGroupController>();
            _blurtsGroup.Dragged += OnBlurtDragged;
            _blurtsGroup.BlurtStateChanged += OnBlurtStateChanged;

            _dragOffset = _data.DragOffsetInInches;

            // A path that is not found leaves a null entry in this array.
            _blurtStartPoints = new Transform[_data.BlurtsData.StartingPositionPaths.Length];
            for (var i = 0; i < _data.BlurtsData.StartingPositionPaths.Length; i++)
            {
                _blurtStartPoints[i] = _transform.GetChild(_data.BlurtsData.StartingPositionPaths[i], true);
            }

            return Promise.Resolved();
        }

        private IPromise AddTestBlurts()
        {
            // Only sizes the active array. Every entry is null until GrabNewBlurtsFromDome runs.
            _tempBlurtsList = new IBlurtController[_data.ActiveBlurtCount];

            return Promise.Resolved();
        }

        private IPromise SetupGameplayBlurts()
        {
            // Uses 8 rounds. With ActiveBlurtCount 3 this creates 24 blurts, all dome blurts.
            // Otherwise it creates 32 blurts, of which 8 become cubby blurts and 24 dome blurts.
            GenerateGameplayBlurts(8);

            return Promise.Resolved();
        }

        private IPromise SetupIntroBlurts()
        {
            // Creates ten hidden intro blurts.
            GenerateIntroBlurts(10);

            return Promise.Resolved();
        }

        private IPromise SetupSoundSheetBlurt()
        {
            // Creates twelve sound-sheet blurts, so the data must provide spawn locations for
            // indices 0 to 11.
            GenerateSoundSheetBlurts(12);

            return Promise.Resolved();
        }

        private IPromise DisposeBlurtFactory()
        {
            // Runs last, after every step that needs the factory has finished.
            _blurtFactory.Dispose();

            return Promise.Resolved();
        }

        private IPromise SetupPathing()
        {
            // The normal and jump walk style sets load in parallel. The normal styles are handed
            // to the walker factory.
            var normalStylesPromise = _contentLoadingService
                .LoadContentItems<WalkStyle>(_contentSet, _data.BlurtsData.NormalWalkStyleKeys)
                .Chain(OnNormalWalkStylesLoaded);

            var jumpStylesPromise = _contentLoadingService
                .LoadContentItems<WalkStyle>(_contentSet, _data.BlurtsData.JumpWalkStyleKeys)
                .Chain(OnJumpWalkStylesLoaded);

            return PromiseUtilities.All(normalStylesPromise, jumpStylesPromise);
        }

        private IPromise OnNormalWalkStylesLoaded(WalkStyle[] walkStyles)
        {
            _walkerFactory.SetupNormalStyles(walkStyles);

            return Promise.Resolved();
        }

        private IPromise OnJumpWalkStylesLoaded(WalkStyle[] walkStyles)
        {
            return Promise.Resolved();
        }

        private IPromise SetupRandomAnimation()
        {
            // Wrapped in PromiseUtilities.All even though there is only one promise.
            var randomAnimationsPromise = _contentLoadingService
                .LoadContentItems<RandomAnimBehaviorData>(_contentSet, _data.BlurtsData.RandomAnimationKeys)
                .Chain(OnRandomAnimationsLoaded);

            return PromiseUtilities.All(randomAnimationsPromise);
        }

        private IPromise OnRandomAnimationsLoaded(RandomAnimBehaviorData[] randomAnimBehaviorData)
        {
            _randomAnimationFactory.Setup(randomAnimBehaviorData);

            return Promise.Resolved();
        }

        private IPromise SetupLookAtFactory()
        {
            // Set up synchronously from the look-at view data.
            var lookAtModel = new LookAtTargetModel(_data.BlurtsData.LookAtViewData);
            _lookAtTargetFactory.Setup(lookAtModel);

            return Promise.Resolved();
        }

        private IPromise OnSetupException(string exceptionMessage)
        {
            // The error is logged and also reported to the activity service as fatal. The returned
            // failed promise carries the same message up through the setup sequence.
            _logService.Fatal(exceptionMessage);
            _activityService.ReportError(ErrorSeverity.Fatal, exceptionMessage, "", null);

            return Promise.Failed(new Exception(exceptionMessage));
        }

        public void AllowBlurtInput(bool allow)
        {
            // Null entries are skipped, so this is harmless before the list is filled or after
            // DiscardBlurtsInUse.
            foreach (var blurt in _tempBlurtsList)
            {
                if (blurt != null)
                {
                    blurt.SetToAcceptInput(allow);
                }
            }
        }

        /// <summary>
        /// There is no null check here, so the caller must pass a real blurt.
        /// </summary>
        public void AllowSpecificBlurtInput(bool allow, IBlurtController blurt)
        {
            blurt.SetToAcceptInput(allow);
        }

        public void SetupDefaultBlurts(bool instantMovement = true, bool dontUpdateDoneButton = false)
        {
            // Hands the active list to the boombox, which does the actual slot placement.
            BoomBox.SetupDefaultBlurts(_tempBlurtsList, instantMovement, dontUpdateDoneButton);
        }

        /// <summary>
        /// Copies the boombox's new dome blurts into the first active slots. The grabbed array must
        /// not be longer than the active list.
        /// </summary>
        public void GrabNewBlurtsFromDome()
        {
            var array = BoomBox.GrabNewDomeBlurts();
            for (int i = 0; i < array.Length; i++)
            {
                _tempBlurtsList[i] = array[i];
            }

            for (int i = 0; i < _tempBlurtsList.Length; i++)
            {
                // Indices 0 to 2 take boombox slots 0 to 2 as their home. Any higher index takes
                // the cubby blurt at CurrentCubbyIndex in slot 6. With ActiveBlurtCount 4, index 3
                // is the cubby blurt. With 3, there is none.
                if (i < 3)
                {
                    _tempBlurtsList[i].HomeSlot = i;
                    BoomBox.SetSlotTaken(_tempBlurtsList[i], i, true, false, false, 0.04f, true);
                    _tempBlurtsList[i].SlotOccupied = i;
                }
                else
                {
                    _tempBlurtsList[i] = _cubbyBlurtsList[BoomBox.CurrentCubbyIndex];
                    _tempBlurtsList[i].SetActive(true);
                    _tempBlurtsList[i].HomeSlot = 6;
                    BoomBox.SetSlotTaken(_tempBlurtsList[i], 6, true, false, false, 0.04f, true);
                    _tempBlurtsList[i].SlotOccupied = 6;
                    _tempBlurtsList[i].SetAsCubbyBlurt(true);
                }

                // Every blurt is then brought to the same starting state: physics off, named
                // blurt_i, awake, animation reset, input off and Idle.
                _tempBlurtsList[i].IsRigidBodyEnabled = false;
                _tempBlurtsList[i].WorldController = this;
                _tempBlurtsList[i].ObjectName = string.Format("blurt_{0}", i);
                BoomBox.SetBlurtSleep(_tempBlurtsList[i], false);
                _tempBlurtsList[i].PlayReset();
                _tempBlurtsList[i].AcceptingInput = false;
                _tempBlurtsList[i].State = BlurtState.Idle;
            }

            // The group must get the new list before the start positions are applied, because
            // SetBlurtStartingPositions works through the group.
            BlurtGroupSetBlurts(_tempBlurtsList);
            SetBlurtStartingPositions();
        }

        /// <summary>
        /// Releases each blurt's slot, clears its slot and cubby flags, destroys it and sets its
        /// entry to null. The array keeps its length, so the next GrabNewBlurtsFromDome can refill
        /// it.
        /// </summary>
        public void DiscardBlurtsInUse()
        {
            for (int i = 0; i < _tempBlurtsList.Length; i++)
            {
                if (_tempBlurtsList[i] != null)
                {
                    _tempBlurtsList[i].IsRigidBodyEnabled = false;
                    _tempBlurtsList[i].WorldController = this;

                    BoomBox.ReleaseSlot(_tempBlurtsList[i]);

                    _tempBlurtsList[i].SlotOccupied = -1;
                    _tempBlurtsList[i].HomeSlot = -1;
                    _tempBlurtsList[i].AcceptingInput = false;
                    _tempBlurtsList[i].SetAsIntroBlurt();
                    _tempBlurtsList[i].SetAsCubbyBlurt(false);
                    _tempBlurtsList[i].Destroy();

                    _tempBlurtsList[i] = null;
                }
            }
            
        }

        public void GenerateGameplayBlurts(int rounds)
        {
            // Blurts are grouped in sets of offset + 3: sets of 3 when ActiveBlurtCount is 3, and
            // sets of 4 otherwise.
            var offset = _data.ActiveBlurtCount == 3 ? 0 : 1;
            var currentDomeReplacements = new List<IBlurtController>();
            var blurtList = new List<IBlurtController>();

            var currentBlurts = _blurtFactory
                .CreateDomeBlurts(_data.BlurtsData.DefaultBlurtViewData, (rounds * (offset + 3)), "gameplay");

            for (int i = 0; i < currentBlurts.Length; i++)
            {
                currentBlurts[i].ForceDesyncAnimator();
                currentBlurts[i].IsRigidBodyEnabled = false;
                currentBlurts[i].WorldController = this;
                currentBlurts[i].HomeSlot = -1;

                // With offset 1, indices 0, 4, 8 and so on are hidden and set aside as cubby
                // blurts. With offset 0 the condition is never true.
                if (offset > 0 && (i % (offset + 3)) == 0)  // determines when to replace blurt in pocket with cubby blurt
                {
                    currentBlurts[i].SetActive(false);
                    currentDomeReplacements.Add(currentBlurts[i]);
                }
                else
                {
                    blurtList.Add(currentBlurts[i]);
                }
            }

            // Each call replaces both arrays rather than appending to them.
            _domeBlurtsList = blurtList.ToArray();
            _cubbyBlurtsList = currentDomeReplacements.ToArray();
        }

        public void BlurtGroupSetBlurts(IBlurtController[] blurts)
        {
            _blurtsGroup.SetBlurts(blurts);
        }

        public void GenerateIntroBlurts(int count)
        {
            // Intro blurts are created hidden. The boombox then sets them up, which needs the
            // boombox to exist already.
            var blurts = _blurtFactory.CreateDomeBlurts(_data.BlurtsData.DefaultBlurtViewData, count, "intro");

            for (int i = 0; i < blurts.Length; i++)
            {
                blurts[i].ForceDesyncAnimator();
                blurts[i].IsRigidBodyEnabled = false;
                blurts[i].WorldController = this;
                blurts[i].HomeSlot = -1;
                blurts[i].SetActive(false);
            }

            _introBlurtsList = blurts;

            BoomBox.SetupIntroBlurts();
        }

        public void GenerateSoundSheetBlurts(int count)
        {
            var blurts = _blurtFactory.CreateDomeBlurts(_data.BlurtsData.DefaultBlurtViewData, count, "outro");

            // The spawn transform for index i is found by formatting BlurtSpawnLocationFormat with
            // i. For example, "spawn_{0}" yields "spawn_0" through "spawn_11" for the count of 12.
            SoundSheetBlurtSpawnLocation = new Transform[count];

            for (int i = 0; i < blurts.Length; i++)
            {
                blurts[i].ForceDesyncAnimator();
                blurts[i].IsRigidBodyEnabled = false;
                blurts[i].WorldController = this;
                blurts[i].HomeSlot = -1;
                // Sound-sheet blurts get the same SetAsIntroBlurt treatment and are placed on
                // their spawn points while still hidden.
                blurts[i].SetAsIntroBlurt();
                SoundSheetBlurtSpawnLocation[i] = _transform
                        .GetChild(string.Format(_data.BlurtSpawnLocationFormat, i), true);
                blurts[i].Transform.position = SoundSheetBlurtSpawnLocation[i].position;
                blurts[i].Transform.rotation = SoundSheetBlurtSpawnLocation[i].rotation;
                blurts[i].SetActive(false);
            }

            _soundSheetBlurtsList = blurts;
           
        }

       
        /// <summary>
        /// Runs the boombox's reset coroutine under Settings.CoreGameCoroutineTag and waits for it,
        /// so Settings must be assigned first. The default jump power of 0.04 matches the value
        /// used by GrabNewBlurtsFromDome.
        /// </summary>
        public IEnumerator<float> ResetBlurtsBackToHome(float jumpPower = 0.04f, bool noUpdate = false)
        {
            yield return _gameCoroutineService.WaitUntilDone(
                _gameCoroutineService
                    .Run(BoomBox
                            .ResetBlurtsBackToHome(_tempBlurtsList, jumpPower, noUpdate), Settings.CoreGameCoroutineTag));
        }

        public IBlurtController GetBlurtBySound(string soundId)
        {
            // These members pass straight through to the blurt group, which holds the blurts given
            // by BlurtGroupSetBlurts.
            return _blurtsGroup.GetBlurtBySound(soundId);
        }

        public IPromise MakeBlurtsPlayExpression(BlurtExpression expression, bool onlyUnplacedBlurts = false, bool randomizeTime = true)
        {
            return _blurtsGroup.MakeBlurtsPlayExpression(expression, onlyUnplacedBlurts, randomizeTime);
        }

        public void SetAllBlurtsStates(BlurtState state)
        {
            _blurtsGroup.SetStatesAll(state);
        }

        public List<IBlurtController> GetUnplacedBlurts()
        {
            return _blurtsGroup.GetUnplacedBlurts();
        }

        public void MoveBlurtToScreenPosProjectedOnDefaultPlane(IBlurtController blurt, Vector2 screenPosition)
        {
            // The plane has a forward normal through the blurt's default position, so it is the
            // plane z equal to the default z. The drag offset shifts the pointer before the
            // projection.
            var plane = new Plane(Vector3.forward, _blurtsGroup.DefaultPositions[blurt]);
            screenPosition += _dragOffset;
            var newDragPos = _cameraVectorResolver.GetScreenPointProjectionOnPlane(_camera, screenPosition, plane);
            var viewTarget = newDragPos.Value;

            // The height is clamped to between 0 and 0.2, so a projected y of 0.35 becomes 0.2 and
            // -0.1 becomes 0. The z comes from BlurtDragZDummy rather than from the projection.
            viewTarget.y = Mathf.Clamp(viewTarget.y, 0f, 0.2f);
            viewTarget.z = BlurtDragZDummy.position.z;

            // Key tells whether the projection succeeded. If it did not, the blurt stays where it
            // was.
            if (newDragPos.Key == true)
            {
                blurt.RootPosition = viewTarget;
            }
        }

        /// <summary>
        /// Keeps the blurt's on-screen position but changes its depth to the default plane. With
        /// alsoTranslateToDefaultRegion, the screen point of the default position projects back
        /// onto the plane through that same position, so the blurt walks to its default spot.
        /// </summary>
        public IPromise WalkBlurtToDefaultPlane(IBlurtController blurt, bool alsoTranslateToDefaultRegion = false)
        {
            blurt.IsRigidBodyEnabled = false;

            // Get the current position.
            var currentBlurtPos = blurt.RootPosition;
            if (alsoTranslateToDefaultRegion == true)
            {
                currentBlurtPos = _blurtsGroup.DefaultPositions[blurt];
            }

            var currentScreenPos = _camera.WorldToScreenPoint(currentBlurtPos);

            // Project it onto the default plane.
            var plane = new Plane(Vector3.forward, _blurtsGroup.DefaultPositions[blurt]);
            var newPos = _cameraVectorResolver.GetScreenPointProjectionOnPlane(_camera, currentScreenPos, plane);

            // Move it to that location.
            if (newPos.Key == true)
            {
                return blurt.WalkToTarget(newPos.Value, true);
            }

            return Promise.Resolved();
        }

        public IPromise JumpBlurtToDefaultPlane(IBlurtController blurt, float jumpStrength, float jumpDuration, bool alsoTranslateToDefaultRegion = false)
        {
            // Works like WalkBlurtToDefaultPlane but plays the jump expression and jumps with the
            // given strength and duration. It resolves at once if the projection fails.
            blurt.IsRigidBodyEnabled = false;

            // Get the current position.
            var currentBlurtPos = blurt.RootPosition;

            if (alsoTranslateToDefaultRegion == true)
            {
                currentBlurtPos = _blurtsGroup.DefaultPositions[blurt];
            }

            var currentScreenPos = _camera.WorldToScreenPoint(currentBlurtPos);

            // Project it onto the default plane.
            var plane = new Plane(Vector3.forward, _blurtsGroup.DefaultPositions[blurt]);
            var newPos = _cameraVectorResolver.GetScreenPointProjectionOnPlane(_camera, currentScreenPos, plane);

            if (newPos.Key == true)
            {
                blurt.PlayExpression(BlurtExpression.NormalJump);
                return blurt.JumpToTarget(newPos.Value, jumpStrength, jumpDuration);
            }

            return Promise.Resolved();
        }

        public IPromise SetBlurtStartingPositions()
        {
            _blurtsGroup.SetBlurtStartingPositions(_blurtStartPoints);

            return Promise.Resolved();
        }

        public IPromise WalkBlurtsToRestPositions(bool shouldLineUp)
        {
            // The marker's renderer is looked up once. Its bounds are in world space.
            if (_blurtRestRegionRenderer == null)
            {
                _blurtRestRegionRenderer = _transform.GetChild(_data.BlurtsData.RestRegionMarkerPath, true).GetComponent<Renderer>();
            }

            var bounds = _blurtRestRegionRenderer.bounds;

            // Lining up picks one random z inside the bounds for every blurt. Otherwise the whole
            // min to max z range is passed, and the group places the blurts within it.
            if (shouldLineUp == true)
            {
                //  Randomly select one Z location for all blurts to walk to
                var viewZ = MathUtilities.GetRandom(bounds.min.z, bounds.max.z);
                return _blurtsGroup.MoveBlurtsToRegionWithZ(viewZ);
            }
            return _blurtsGroup.MoveBlurtsToRegionWithZ(new KeyValuePair<float, float>(bounds.min.z, bounds.max.z));
        }

        public void SetAllBlurtsDraggableEnabled(bool toEnable)
        {
            _blurtsGroup.SetAllDraggablesEnabled(toEnable);
        }

        private void OnBlurtDragged(object sender, DraggableEventArgs args)
        {
            BlurtDragged(sender, args);
        }

        private void OnLeverDragged(object sender, DraggableEventArgs args)
        {
            LeverDragged(sender, args);
        }

        private void OnBlurtStateChanged(object sender, BlurtStateChangedArgs args)
        {
            BlurtStateChanged(sender, args);
        }

        public void SetBlurtsLookAtTarget(IBlurtController blurt, bool onlyUnplacedBlurts)
        {
            _blurtsGroup.MakeAllLookAt(blurt, onlyUnplacedBlurts);
        }

        /// <summary>
        /// Every entry must be non-null, so call this only after GrabNewBlurtsFromDome. The
        /// returned promise combines all the link animations.
        /// </summary>
        public IPromise PlayBlurtsLinking(bool toLink)
        {
            //  Have all blurts play their link animation

            var promises = new IPromise[_tempBlurtsList.Length];

            for (var i = 0; i < _tempBlurtsList.Length; i++)
            {
                var blurtIdx = i;
                promises[blurtIdx] = _tempBlurtsList[blurtIdx].PlayLinkAnimation(toLink);
            }

            return PromiseUtilities.All(promises);
        }

        public IPromise PlayBlurtUnison()
        {
            return _blurtsGroup.PlayUnison();
        }

        public void SetBlurtIdleBreaksEnabled(bool toEnable)
        {
            _blurtsGroup.SetBlurtIdleBreaksEnabled(toEnable);
        }

        public IPromise ShuffleBlurtsOrder()
        {
            return _blurtsGroup.ShuffleOrder();
        }

        /// <summary>
        /// alsoUpdateButtonView controls whether the boombox also refreshes the button's look, as
        /// well as its enabled state.
        /// </summary>
        public void SetSubmitButtonEnabled(bool toEnable, bool alsoUpdateButtonView = true)
        {
            _boombox.SetButtonEnabled(toEnable, alsoUpdateButtonView);
        }

        /// <summary>
        /// These handlers re-raise source events unchanged. The no-op handlers assigned in Setup
        /// keep the calls safe when nothing is subscribed.
        /// </summary>
        private void OnSubmitButtonClicked(object sender, ClickableEventArgs args)
        {
            SubmitButtonClicked(sender, args);
        }

        private void OnHomeButtonClicked(object sender, ClickableEventArgs args)
        {
            HomeButtonClicked(sender, args);
        }

        private void OnWordCardClicked(object sender, ClickableEventArgs args)
        {
            WordCardClicked(sender, args);
        }

        private void OnLeverClicked(object sender, ClickableEventArgs args)
        {
            LeverClicked(sender, args);
        }

        private void OnShelfClicked(object sender, ClickableEventArgs args)
        {
            ShelfClicked(sender, args);
        }

        private void OnCubbyClicked(object sender, ClickableEventArgs args)
        {
            CubbyClicked(sender, args);
        }

        private void OnSlot1Clicked(object sender, ClickableEventArgs args)
        {
            Slot1Clicked(sender, args);
        }

        private void OnSlot2Clicked(object sender, ClickableEventArgs args)
        {
            Slot2Clicked(sender, args);
        }

        private void OnSlot3Clicked(object sender, ClickableEventArgs args)
        {
            Slot3Clicked(sender, args);
        }

        /// <summary>
        /// Turns the world camera back on. The level-end object is hidden only when one has been
        /// set.
        /// </summary>
        public void ShowMainArea()
        {
            _camera.enabled = true;
            if (_levelEndAreaGo != null)
                _levelEndAreaGo.SetActive(false);
        }

        /// <summary>
        /// Pauses and resumes act on the boombox and the helping hand together.
        /// </summary>
        public void Pause()
        {
            _boombox.Pause();
            _helpingHand.Pause();
        }

        public void Resume()
        {
            _boombox.Resume();
            _helpingHand.Resume();
        }

        /// <summary>
        /// Runs WaitForSound under its own coroutine tag and returns the value to yield from a
        /// calling coroutine until the sound finishes.
        /// </summary>
        public float WaitUntilSoundDone(string soundId)
        {
            return _gameCoroutineService.WaitUntilDone(_gameCoroutineService.Run(WaitForSound(soundId), "MSBWaitForSound"));
        }

        public IEnumerator<float> WaitForSound(string soundId)
        {
            // Records the clip length as soon as the sound starts, then yields once per frame
            // until the sound promise is resolved or rejected.
            var sound = _gameAudioService.PlayImmediately(soundId);

            SoundTimeWaited = sound.AudioSource.clip.length;

            while ((sound.State != PromiseState.Resolved)  
                &&
                (sound.State != PromiseState.Rejected))
            {
                yield return 0f;
            }
        }

        public IEnumerator<float> WaitForAdditionalTime(float timeToWait)
        {
            // Waits only for the time left after the last sound. For example, timeToWait 3 with a
            // 1.2 second clip waits 1.8 seconds, and a 4 second clip makes the wait 0.
            var waitTime = timeToWait - SoundTimeWaited;
            if (waitTime < 0f)
            {
                waitTime = 0f;
            }

            yield return _gameCoroutineService.WaitForSeconds(waitTime);
        }
    }
}
