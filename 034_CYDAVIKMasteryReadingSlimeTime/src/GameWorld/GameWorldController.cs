/*
 * Builds and then drives the game world: the play camera, home button, pinball machine, shadows,
 * blurts and their walking and animation data. Setup stores its arguments and runs a promise chain
 * of setup steps. Many steps load content or create entities through the content loading service,
 * then finish in a callback that stores the result in a field or hands it to an injected factory.
 * Later steps read what earlier ones stored, so their order matters. Once setup has run, the
 * public methods trigger camera animations, move dragged blurts, toggle blurt input and pass pause
 * and resume on, while events from the button, pinball machine and blurt group are re-raised as
 * this class's own events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CYDAVIK.GameSdk.V1;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using IBlurtFactory = CYDAVIK.Mastery.Reading.SlimeTime.Blurts.IBlurtFactory;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld.Data;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.Mastery.Reading.SlimeTime.Touches;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.SlimeTime.Gameplay;
using CYDAVIK.SpruceMVC.Unity;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameWorld
{
	/// <summary>
	/// Settings must be assigned before Setup runs, because the gameplay blurt step reads
	/// Settings.LevelName. HelpingHand must be assigned before Pause or Resume. Most other public
	/// members read fields that are filled in by the setup chain.
	/// </summary>
	class GameWorldController : IGameWorldController
	{
		#region Fields

		private Transform _transform = null;
		private GameWorldData _data = null;

		private IScene _scene = null;

		private IPinballMachineController _pinballMachine = null;

		/// <summary>
		/// Loaded in SetupBlurtMaterials and passed to the blurt factory in CompleteSetupBlurts, so
		/// it must be loaded before blurts are set up.
		/// </summary>
		private MaterialDictionary _blurtMaterialsMap = null;

		private Renderer _blurtRestRegionRenderer = null;

		[Inject]
		private ILogService _logService = null;
		[Inject]
		private IUnityMvcRequestFactory _unityMvcRequestFactory = null;
		[Inject]
		private IMvcFactory _mvcFactory = null;
		[Inject]
		private IClickableFactory _clickableFactory = null;

		[Inject]
        protected IPlayerDataService PlayerDataService { get; private set; }

		[Inject]
		private ICameraVectorResolver _cameraVectorResolver = null;

        [Inject]
        private IGameAudioService _gameAudioService;

        [Inject]
		private IContainer _container = null;

		[Inject]
		private IContentLoadingService _contentLoadingService = null;

        [Inject]
        private IGameCoroutineService _coroutineService = null;     

		[Inject]
		private IShadowFactory _shadowFactory = null;

		[Inject]
		private IWalkerFactory _walkerFactory = null;

		[Inject]
		private IRandomizedAnimationFactory _randomAnimationFactory = null;

		[Inject]
		private ILookAtTargetFactory _lookAtTargetFactory = null;

        [Inject]
        private IWaitPromiseService _waitPromiseService = null;

        private Camera _camera = null;
		private Animator _cameraAnimator = null;
		private GameObject _levelEndAreaGo = null;

		private IClickableController _homeButton = null;

		/// <summary>
		/// Resolved from the container in CompleteSetupBlurts, used to create the gameplay and
		/// outro blurts, and disposed as the last setup step.
		/// </summary>
		private IBlurtFactory _blurtFactory = null;
		/// <summary>
		/// Receives the gameplay blurts and their start transforms, and supplies the default
		/// positions used when projecting a drag.
		/// </summary>
		private IBlurtsGroupController _blurtsGroup = null;
		private IBlurtController[] _gameplayBlurtsList = null;

		/// <summary>
		/// Taken from DragOffsetInInches and added as is to every screen position passed to
		/// MoveBlurtToScreenPosProjectedOnDefaultPlane.
		/// </summary>
		private Vector2 _dragOffset = Vector2.zero;

        private string[] _colorsBlacklist = null;

		private IContentSetPayload _contentSet = null;

		/// <summary>
		/// Index-aligned with BlurtsData.StartingPositionPaths, so entry i is the child found at
		/// path i.
		/// </summary>
		private Transform[] _blurtStartPoints = null;
		#endregion

		#region Events

		public event ClickableEventHandler HomeButtonClicked;
		public event ClickableEventHandler DoneButtonClicked;
		public event DraggableEventHandler BlurtDragged;
		public event DraggableEventHandler LeverDragged;
		public event ClickableEventHandler LeverClicked;

		public event BlurtStateChangedHandler BlurtStateChanged;

		#endregion

		#region Properties

		public List<IBlurtController> ChainedBlurts { get; set; }

		public GameWorldData Data
		{
			get { return _data; }
		}

		public IPinballMachineController PinballMachine
		{
			get { return _pinballMachine; }
		}

		public Transform PinballMachineRestLocation { get; private set; }

		public Transform BlurtDragZDummy { get; private set; }

        public Transform LeftBlurtCollider { get; private set; }

        public Transform RightBlurtCollider { get; private set; }

        public Transform DeskCollider { get; private set; }

        /// <summary>
        /// Not injected; LevelName picks how many gameplay blurts are created during setup.
        /// </summary>
        public BasicGameplaySettings Settings { get; set; }

        public SlimeTimeGameplayControllerBase SlimeTimeGameplayControllerBase { get; set; }

        /// <summary>
        /// Not injected, so Pause and Resume need it to be assigned first.
        /// </summary>
        public IHelpingHandService HelpingHand { get; set; }

		/// <summary>
		/// Reads through the pinball machine, so it is only usable after SetupPinballMachine has
		/// created it.
		/// </summary>
		public GameObject RobotRoot
		{
			get { return PinballMachine.RobotRoot; }
		}

        public Transform SceneTransform
		{
			get { return _scene.GameObject.transform; }
		}

		public Transform WorldControllerTransform
		{
			get { return _transform; }
		}

		public IBlurtController[] GamePlayBlurts
		{
			get { return _gameplayBlurtsList; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns a promise that covers the whole setup chain. It fails if a step fails, for
		/// example when the home button or camera cannot be found.
		/// </summary>
		public IPromise Setup(
			Transform transform, 
			GameWorldData data,
			IScene scene,
			IContentSetPayload contentSet,
            string[] colorsBlacklist)
		{
			_transform = transform;
			_data = data;
			_scene = scene;
			_contentSet = contentSet;
            _colorsBlacklist = colorsBlacklist;

			// Each event gets a no-op handler, so the On handlers can raise it without a null
			// check. Because these are assignments, they replace any handlers attached earlier, so
			// subscribers must attach after Setup is called.
			HomeButtonClicked = (x, y) => 
			                    {

			                    };

			DoneButtonClicked = (x, y) => 
			                    {

			                    };

			LeverClicked = (x, y) => 
			               {

			               };

			LeverDragged = (x, y) => 
			               {

			               };

			BlurtDragged = (x, y) =>
			               {

			               };

			BlurtStateChanged = (x, y) => {};

			// The steps are ordered by dependency. Materials load before blurts because
			// CompleteSetupBlurts passes the map on. The pinball machine, drag Z dummy and blurt
			// factory must exist before the gameplay and outro blurts are generated. The factory
			// is disposed only after both kinds of blurts have been made.
			return new Promise()
				.Sequence(
					ValidateData,
					SetupCameras,
					SetupShadowFactory,
					SetupHomeButton,
					SetupPinballMachine,
					SetupSceneReferences,
					SetupBlurtDragZ,
					SetupBlurtMaterials,
					SetupBlurts,
					SetupLookAtFactory,
					SetupPathing,
					SetupRandomAnimation,
					SetupGameplayBlurts,
					SetupOutroBlurts,
					DisposeBlurtFactory);
		}

		private IPromise SetupSceneReferences()
		{
			// These three transforms give the horizontal and vertical clamp bounds in
			// MoveBlurtToScreenPosProjectedOnDefaultPlane.
			LeftBlurtCollider = _transform.GetChild(_data.LeftBlurtColliderPath);

            DeskCollider = _transform.GetChild(_data.DeskColliderPath);

			RightBlurtCollider = _transform.GetChild(_data.RightBlurtColliderPath);

			return Promise.Resolved();
		}

		private IPromise SetupBlurtDragZ()
		{
			// Used as the starting position for every gameplay blurt in GenerateGameplayBlurts.
			BlurtDragZDummy = _transform.GetChild(_data.BlurtDragZPositionObjectPath);

			return Promise.Resolved();
		}

		private IPromise SetupBlurtMaterials()
		{
			return _contentLoadingService.LoadContentItem<MaterialDictionary>(
				_contentSet,
				_data.BlurtsData.MaterialsMapKey)
				.Chain(OnBlurtMaterialsLoaded);
		}

		private IPromise OnBlurtMaterialsLoaded(MaterialDictionary materialDictionary)
		{
			_blurtMaterialsMap = materialDictionary;

			return Promise.Resolved();
		}

		private IPromise SetupBlurts()
		{
			// Creates the blurt prefab entities, sets up the factory from them, then loads the
			// jump curve. The curve has to come after CompleteSetupBlurts because that is where
			// the factory is resolved.
			return _contentLoadingService.CreateEntities(
				_scene,
				_data.BlurtsData.PrefabKeys)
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
			// The factory comes from the container at this point instead of being injected, so it
			// is null until this step runs.
			_blurtFactory = _container.Resolve<IBlurtFactory>();

			var blurtGos = new GameObject[entities.Length];

			for (var i = 0; i < entities.Length; i++)
			{
				var entity = entities[i];

				// Passing false keeps each entity's local position, rotation and scale, so they
				// are now taken relative to the world controller's transform.
				entity.Transform.SetParent(_transform, false);

				var go = entity.GameObject;

				// The created entities are handed to the factory inactive.
				go.SetActive(false);

				blurtGos[i] = go;
			}

			_blurtFactory.Setup(blurtGos, _transform, _blurtMaterialsMap, _colorsBlacklist);

			// The group is resolved here and its Dragged and BlurtStateChanged events are
			// forwarded by the On handlers below.
			_blurtsGroup = _container.Resolve<IBlurtsGroupController>();
			_blurtsGroup.Dragged += OnBlurtDragged;
			_blurtsGroup.BlurtStateChanged += OnBlurtStateChanged;

			_dragOffset = _data.DragOffsetInInches;

			// Each starting position path is looked up as a child of the world controller, keeping
			// the same index.
			_blurtStartPoints = new Transform[_data.BlurtsData.StartingPositionPaths.Length];
			for (int i = 0; i < _data.BlurtsData.StartingPositionPaths.Length; i++)
			{
				_blurtStartPoints[i] = _transform.GetChild(_data.BlurtsData.StartingPositionPaths[i]);
			}

			return Promise.Resolved();
		}

		private IPromise SetupPathing()
		{	
			// Loads both walk style lists at once and resolves when both callbacks finish. Only
			// the normal styles are passed to the walker factory.
			return PromiseUtilities.All(
				_contentLoadingService.LoadContentItems<WalkStyle>(_contentSet, _data.BlurtsData.NormalWalkStyleKeys)
					.Chain(OnNormalWalkStylesLoaded),
				_contentLoadingService.LoadContentItems<WalkStyle>(_contentSet, _data.BlurtsData.JumpWalkStyleKeys)
					.Chain(OnJumpWalkStylesLoaded));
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
			// Wraps a single load, so it resolves when the random animation data is loaded and
			// handed to the factory.
			return PromiseUtilities.All(
				_contentLoadingService
					.LoadContentItems<RandomAnimBehaviorData>(
						_contentSet, 
						_data.BlurtsData.RandomAnimationKeys)
					.Chain(OnRandomAnimationsLoaded));
		}

		private IPromise OnRandomAnimationsLoaded(RandomAnimBehaviorData[] randomAnimBehaviorData)
		{
			_randomAnimationFactory.Setup(randomAnimBehaviorData);

			return Promise.Resolved();
		}

		private IPromise SetupLookAtFactory()
		{
			// The look-at factory is set up from view data alone, with no content load.
			var lookAtModel = new LookAtTargetModel(_data.BlurtsData.LookAtViewData);
			_lookAtTargetFactory.Setup(lookAtModel);

			return Promise.Resolved();
		}
		    
		private IPromise OnSetupException(string exceptionMessage)
		{
			// Logs a fatal message and returns a failed promise, which ends the setup chain with
			// that message as the exception.
			_logService.Fatal(exceptionMessage);

			return Promise.Failed(new Exception(exceptionMessage));
		}

		private IPromise SetupGameplayBlurts()
		{
			// Known level names set the counts, for example "Level 1" creates 15 blurts and passes
			// 5 as the per-round value. Any other name leaves both at 0.
			int BlurtsNeeded = 0;
			int roundsNeeded = 0;
			if (Settings.LevelName == "Level 1")
			{
				BlurtsNeeded = 15;
				roundsNeeded = 5;
			}
			else if (Settings.LevelName == "Level 2")
			{
				BlurtsNeeded = 21;
				roundsNeeded = 3;
			}
			else if (Settings.LevelName == "Boss")
			{
				BlurtsNeeded = 20;
				roundsNeeded = 5;
			}
			// roundsNeeded is passed as the blurtsPerRound argument.
			GenerateGameplayBlurts(BlurtsNeeded, roundsNeeded);
			return Promise.Resolved();
		}

		private IPromise SetupOutroBlurts()
		{
			GenerateOutroBlurts();
			return Promise.Resolved();
		}
		private IPromise DisposeBlurtFactory()
		{
			// After this, _blurtFactory has been disposed, so any later call that creates blurts
			// uses a disposed factory.
			_blurtFactory.Dispose();

			return Promise.Resolved();
		}

		public void BlurtGroupSetBlurts(IBlurtController[] blurts)
		{
			_blurtsGroup.SetBlurts(blurts);
		}

		public void GenerateGameplayBlurts(int numberToGenerate, int blurtsPerRound)
		{
			var blurtsList = new List<IBlurtController>();

			// The factory is asked for numberToGenerate blurts tagged "gameplay". Each one is then
			// prepared the same way before the group receives the array.
			var gameplayButs = _blurtFactory.CreateBlurts(_data.BlurtsData.DefaultBlurtViewData, numberToGenerate, "gameplay", blurtsPerRound);

			for (var i = 0; i < gameplayButs.Length; i++)
			{
				gameplayButs[i].ForceDesyncAnimator();
				gameplayButs[i].IsRigidBodyEnabled = false;
				gameplayButs[i].WorldController = this;
				// HomeSlot -1 is the value every newly generated blurt starts with, here and in
				// GenerateOutroBlurts.
				gameplayButs[i].HomeSlot = -1;
				blurtsList.Add(gameplayButs[i]);
			}

			_gameplayBlurtsList = blurtsList.ToArray();

			BlurtGroupSetBlurts(_gameplayBlurtsList);

			// The array has numberToGenerate entries, all pointing at the same BlurtDragZDummy
			// transform. For example, 15 blurts get 15 references to one transform.
			Transform[] transforms = new Transform[numberToGenerate];

			for (var i = 0; i < numberToGenerate; i++)
			{
				transforms[i] = BlurtDragZDummy;
			}

			_blurtsGroup.SetBlurtStartingPositions(transforms);
		}

		public void GenerateOutroBlurts()
		{
            // Creates exactly 3 outro blurts, passing 3 as the per-round value. Their colliders
            // are turned off, and they go to the pinball machine instead of the blurt group.
            var outroBlurtsArray = _blurtFactory.CreateBlurts(_data.BlurtsData.DefaultBlurtViewData, 3, "outro", 3);

			for (var i = 0; i < outroBlurtsArray.Length; i++)
			{
				outroBlurtsArray[i].ForceDesyncAnimator();
				outroBlurtsArray[i].IsRigidBodyEnabled = false;
				outroBlurtsArray[i].WorldController = this;
				outroBlurtsArray[i].HomeSlot = -1;
				outroBlurtsArray[i].SetColliderEnabled(false);
			}

			_pinballMachine.SetOutroBlurts(outroBlurtsArray);
		}

		public void MoveBlurtToScreenPosProjectedOnDefaultPlane(IBlurtController blurt, Vector2 screenPosition)
		{
            // The plane faces Vector3.forward and passes through this blurt's default position, so
            // the dragged blurt keeps the depth of that position.
            var projectionPlane = new Plane(Vector3.forward, _blurtsGroup.DefaultPositions[blurt]);

            screenPosition += _dragOffset;

            var cameraPointProjection = _cameraVectorResolver.GetScreenPointProjectionOnPlane(
                _camera,
                screenPosition,
                projectionPlane);

            // Value is the projected point and Key says whether the projection succeeded. The
            // point is clamped either way, but it is only applied when Key is true.
            var neutalPos = cameraPointProjection.Value;

			// x is held between the left edge of the left collider and the right edge of the right
			// collider. For example, a left collider at x -4 with scale 2 gives a minimum of -5.
			neutalPos.x = Mathf.Clamp(neutalPos.x, LeftBlurtCollider.position.x - (LeftBlurtCollider.lossyScale.x / 2), RightBlurtCollider.position.x + (RightBlurtCollider.lossyScale.x / 2));
            // y is held between the top face of the desk collider and a fixed upper limit of
            // -0.55.
            neutalPos.y = Mathf.Clamp(neutalPos.y, DeskCollider.position.y + (DeskCollider.lossyScale.y / 2), -.55f);

			if (cameraPointProjection.Key)
			{
				blurt.RootPosition = neutalPos;
			}
        }

		private IPromise SetupHomeButton()
		{
			var buttonGo = _transform.GetChildGameObject(_data.HomeButtonPath);

			// A missing button fails the whole setup through OnSetupException.
			if (buttonGo == null)
			{
				return OnSetupException("Home button not found. Exiting.");
			}

			_homeButton = _clickableFactory.CreateDefault(buttonGo);
			_homeButton.ButtonClicked += OnHomeButtonClicked;

			return Promise.Resolved();
		}

		private IPromise SetupPinballMachine()
		{
			return _contentLoadingService.CreateEntity(
				_scene,
				_data.PinballMachineData.PrefabKey)
				.Chain(CompleteSetupPinballMachine);
		}

		private IPromise CompleteSetupPinballMachine(IEntity entity)
		{
			var viewData = _data.PinballMachineData.PinballMachineViewData;
			var model = new PinballMachineModel(viewData);

			// The spawn location is also kept as PinballMachineRestLocation.
			var spawnLocation = _transform
				.GetChild(_data.PinballMachineData.SpawnLocation);

			PinballMachineRestLocation = spawnLocation;

			entity.Transform.position = spawnLocation.position;
			entity.Transform.rotation = spawnLocation.rotation;

			// Passing true keeps the world position and rotation that were just copied from the
			// spawn location.
			entity.Transform.SetParent(_transform, true);

			var request = _unityMvcRequestFactory.Create()
				.WithRootGameObject(entity.GameObject)
				.WithModel(model);

			// The controller is built by the MVC factory from a request that pairs the created
			// entity's GameObject with a model built from the view data.
			_pinballMachine = _mvcFactory.Create<
			IPinballMachineController, 
			IPinballMachineModel, 
			IPinballMachineView>(request);

			// The machine's button and lever events go to the On handlers, which re-raise them as
			// this class's events.
			_pinballMachine.DoneButtonClicked += OnDoneButtonClicked;
			_pinballMachine.LeverClicked += OnLeverClicked;
			_pinballMachine.LeverDragged += OnLeverDragged;

			_pinballMachine.WorldController = this;
			_pinballMachine.ViewWorldController = this;

			return Promise.Resolved();
		}

		private IPromise ValidateData()
		{
			return Promise.Resolved();
		}

		private IPromise SetupCameras()
		{
			var cameraTransform = _transform.GetChild(_data.CameraPath);

			// A missing camera fails the setup, so _camera and _cameraAnimator are set whenever
			// setup succeeds.
			if (cameraTransform == null)
			{
				return OnSetupException("Camera transform not found. Exiting.");
			}

			_camera = cameraTransform.GetComponent<Camera>();
			_cameraAnimator = _camera.GetComponent<Animator>();

			return Promise.Resolved();
		}

		public void CancelHelpingHandMovement()
		{
		}

		public void SetMainCameraZoomedIn(bool toZoom)
		{
			_cameraAnimator.SetTrigger(toZoom 
				? _data.CameraZoomInTrigger 
				: _data.CameraZoomOutTrigger);

			// Zooming out also clears both pan flags, so the camera does not stay panned after it
			// returns.
			if (!toZoom)
			{
				SetCameraChimePan(false);
				CameraSetSlimePan(false);
			}
		}

		public void CameraToLaunch()
		{
			_cameraAnimator.SetTrigger(_data.CameraToLaunchTrigger);
		}

		public void CameraLaunch()
		{
			_cameraAnimator.SetTrigger(_data.CameraLaunchTrigger);
		}

		private IPromise SetupShadowFactory()
		{
			// The shadow factory is set up with the scene root before either prefab is created.
			// The round and square prefabs are then created at the same time, and the returned
			// promise waits for both.
			_shadowFactory.Setup(_scene.GameObject.transform);

			var roundPromise = _contentLoadingService.CreateEntity(
				_scene,
				_data.RoundShadowPrefabKey)
				.Chain(OnRoundShadowCreated);

			var squarePromise = _contentLoadingService.CreateEntity(
				_scene, 
				_data.ShadowSquarePrefabKey)
				.Chain(OnSquareShadowLoaded);

			return PromiseUtilities.All(
				roundPromise,
				squarePromise);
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

		#endregion

		#region On Handlers

		private void OnHomeButtonClicked(object sender, ClickableEventArgs args)
		{
			// Each handler forwards the sender and arguments unchanged. They rely on the no-op
			// defaults assigned in Setup so they never call a null delegate.
			HomeButtonClicked(sender, args);
		}

		private void OnDoneButtonClicked(object sender, ClickableEventArgs args)
		{
			DoneButtonClicked(sender, args);
		}

		private void OnBlurtDragged(object sender, DraggableEventArgs args)
		{
			BlurtDragged(sender, args);
		}

		private void OnLeverDragged(object sender, DraggableEventArgs args)
		{
			LeverDragged(sender, args);
		}

		private void OnLeverClicked(object sender, ClickableEventArgs args)
		{
			LeverClicked(sender, args);
		}

		private void OnBlurtStateChanged(object sender, BlurtStateChangedArgs args)
		{
			BlurtStateChanged(sender, args);
		}

		#endregion

		/// <summary>
		/// Shows the play area by turning the main camera on and hiding the level-end area;
		/// ShowLevelEndArea does the reverse. _levelEndAreaGo is never assigned, so it is skipped
		/// while unset.
		/// </summary>
		public void ShowMainArea()
		{
			_camera.enabled = true;

			if (_levelEndAreaGo != null)
				_levelEndAreaGo.SetActive(false);
		}

		public void SetCameraChimePan(bool toOn)
		{
			_cameraAnimator.SetBool(_data.CameraPanUpFlag, toOn);
		}

		public void CameraSetSlimePan(bool toEnable)
		{
			_cameraAnimator.SetBool(_data.CameraSlimeDunkPanFlag, toEnable);
		}

		public void ShowLevelEndArea()
		{
			_camera.enabled = false;

			if (_levelEndAreaGo != null)
				_levelEndAreaGo.SetActive(true);
		}

		public void Pause()
		{
			_pinballMachine.Pause();
			// The pinball machine is paused before the helping hand, and Resume keeps the same
			// order.
			HelpingHand.Pause();
		}

		public void Resume()
		{
			_pinballMachine.Resume();
			HelpingHand.Resume();
		}
		
		public void SetGameplayBlurtsToAcceptInput(bool acceptingInput)
		{
			// Needs _gameplayBlurtsList, so it can only run after setup has generated the gameplay
			// blurts.
			foreach(var gameplayBlurt in _gameplayBlurtsList)
			{
				gameplayBlurt.AcceptingInput = acceptingInput;
			}
		}

		public void TestSetGameplayBlurtsToLocators(Transform[] listOTransforms)
		{
			// Parents blurt i under transform i and zeroes its local position. The array must not
			// be longer than the gameplay blurt list.
			for (var i = 0; i < listOTransforms.Length; i++)
			{
				_gameplayBlurtsList[i].SetParent(listOTransforms[i]);
				_gameplayBlurtsList[i].Transform.localPosition = Vector3.zero;
			}
		}

		public void TestSetGameplayBlurtsDropTargets()
		{
			for (var i = 0; i < _gameplayBlurtsList.Length; i++)
			{
				// Only the first gameplay blurt gets the anchor drop targets. Every other blurt
				// gets the targets without the anchor.
				if (i == 0)
				{
					_gameplayBlurtsList[i].SetTargets(PinballMachine.AnchorDropTargets);
				}
				else
				{
					_gameplayBlurtsList[i].SetTargets(PinballMachine.DropTargetsMinusAnchor);
				}
			}
		}

		public IBlurtController FindCurrentRoundTargetBlurt()
		{
			foreach (var blurt in _gameplayBlurtsList)
			{
				// Returns the first blurt whose SoundId matches the player's current target word,
				// or null when none matches.
				if (blurt.SoundId == PlayerDataService.CurrentTargetWord)
				{
					return blurt;
				}
			}

			return null;
		}

		public void ResetBlurtsTappedOnceFlag()
		{
			foreach (var blurt in _gameplayBlurtsList)
			{
				blurt.TappedAtLeastOnce = false;
			}
		}

		public void RunCameraIntro()
		{
			// The intro, outro and fail outro each fire one animator trigger whose name comes from
			// the world data.
			_cameraAnimator.SetTrigger(Data.Cameraintrotrigger);
		}

		public void RunCameraOutro()
		{
			_cameraAnimator.SetTrigger(Data.Cameraoutrotrigger);
		}

		public void RunCameraOutroFail()
		{
			_cameraAnimator.SetTrigger(Data.Cameraoutrofailtrigger);
		}

        public Camera MainCamera
        {
            get { return _camera; }
        }
    }
}
