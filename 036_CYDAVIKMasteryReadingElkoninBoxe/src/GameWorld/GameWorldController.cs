/*
 * Builds and runs the game world for a round of the sound-sorting game. Setup loads prefabs and
 * content through the content loading service, then wires up sub-controllers: the dog, the blurts
 * group, the goal boxes, the bones group, the card factory, the score board and the celebration
 * slots. It does this as a chain of promise-returning steps, where later steps read fields that
 * earlier steps set. After Setup resolves, the gameplay flow calls the public methods. They
 * forward to those sub-controllers, play the matching sound effects, and turn pointer positions
 * into world moves by projecting onto planes through the shared camera. Events from the blurts
 * group, bones group, dog button and card are re-raised through this controller's own events. The
 * helping-hand methods share the _helpingHandMoveCompleted and _helpingHandBone fields, which
 * CancelHelpingHandMovement clears.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld.Data;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScriptableDictionaries;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.Touches;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld
{
	/// <summary>
	/// This class orchestrates the game world containing the gameplay logic.
	/// Specifically, this class holds references to the sub-controllers of the gameplay,
	/// previously referred-to as the Core (e.g. Desk and Blurt controllers).
	/// Additional elements to the gameplay are also handled here, such as the camera, and idle animations.
	/// </summary>
	internal class GameWorldController : IGameWorldController
	{
		/// <summary>
		/// Injected by the container before Setup is called; none of these services are assigned
		/// anywhere in this class.
		/// </summary>
		[Inject]
		private ILogService _logService;
		[Inject]
		private IUnityMvcRequestFactory _unityMvcRequestFactory;
		[Inject]
		private IMvcFactory _mvcFactory;
		[Inject]
		private ICameraVectorResolver _cameraVectorResolver;
		[Inject]
		private IGameAudioService _gameAudioService;
		[Inject]
		private IContainer _container;
		[Inject]
		private IContentLoadingService _contentLoadingService;
		[Inject]
		private IGameCoroutineService _coroutineService;
		[Inject]
		private IShadowFactory _shadowFactory;
		[Inject]
		private IWalkerFactory _walkerFactory;
		[Inject]
		private IRandomizedAnimationFactory _randomAnimationFactory;
		/// <summary>
		/// Injected under the "Blurt" key; SetupLookAtFactory configures this instance with the
		/// blurts' look-at view data.
		/// </summary>
		[Inject("Blurt")]
		private ILookAtTargetFactory _lookAtTargetFactory;
		[Inject]
		private ILookAtService _lookAtService;
		[Inject]
		private IWaitPromiseService _waitPromiseService;
		[Inject]
		private IHelpingHandService _helpingHandService;

		/// <inheritdoc />
		public IScoreBoardController ScoreBoard { get { return _scoreBoard; } }
		/// <inheritdoc />
		public IHelpingHandService HelpingHand { get { return _helpingHandService; } }
		/// <inheritdoc />
		public bool IsCardClickable
		{
			get { return _isCardClickable; }
			// Caches the value so that GenerateCard can apply it to a card created later; when a
			// card already exists, the new value is pushed to it at once.
			set
			{
				_isCardClickable = value;
				if (_card != null) _card.IsClickable = value;
			}
		}

		/// <summary>
		/// Root of the game world hierarchy; every child path in GameWorldData is resolved relative
		/// to this transform.
		/// </summary>
		private Transform _transform;
		private GameWorldData _data;
		private IScene _scene;
		private IContentSetPayload _contentSet;
		/// <summary>
		/// The camera from the new camera path, enabled in SetupCameras; all screen-to-world
		/// projections and hit tests go through it.
		/// </summary>
		private Camera _camera;
		private GameObject _levelEndAreaGo;
		/// <summary>
		/// Passed to the blurt factory in CompleteSetupBlurts together with the material map.
		/// </summary>
		private string[] _colorsBlacklist;
		/// <summary>
		/// Used by the drag methods: while a dragged object's collider overlaps these bounds, it is
		/// kept from moving lower than its current height.
		/// </summary>
		private BoxCollider _deskCollider;
		private SFXKeys _sfxKeys;

		// data
		private IDogController _dog;
		/// <summary>
		/// Resolved in CompleteSetupBlurts, so SetupBlurtJumps and every blurt-creating method need
		/// that step to have run first.
		/// </summary>
		private IBlurtFactory _blurtFactory;
		private IBlurtsGroupController _blurtsGroup;
		private MaterialDictionary _blurtMaterialsMap;
		private IGoalBoxGroupController _goalBoxGroup;
		private IBoneFactory _boneFactory;
		private IBonesGroupController _bonesGroup;
		/// <summary>
		/// Renderer on the dog's bone goal transform; its bounds are the target for
		/// IsBoneProjectedOnDogMouth.
		/// </summary>
		private Renderer _boneGoalHitbox;
		/// <summary>
		/// Set up in SetupBones, before the bone prefab loads; GenerateBones and the bone return
		/// logic then use it for spawn and return positions.
		/// </summary>
		private IIntroBonesPileController _introBonesPileController;
		/// <summary>
		/// Added to every pointer screen position before it is projected, so the dragged object
		/// sits offset from the finger.
		/// </summary>
		private Vector2 _dragOffset;
		private ICardFactory _cardFactory;
		/// <summary>
		/// Holds the current card between GenerateCard and DestroyCard; SetCardState and
		/// MoveCardToRoundEndPosition need it to be set.
		/// </summary>
		private ICardController _card;
		private Transform _roundEndTransform;
		private IScoreBoardController _scoreBoard;
		private Material _boneMaterial;
		private Material _cardMaterial;
		private Material _scoreCardMaterial;
		/// <summary>
		/// One entry per celebration position path, filled by SetupRoundEndPositions;
		/// PopulateCelebrationSequence draws from it in list order.
		/// </summary>
		private List<IBlurtCelebrationController> _celebrationControllers;
		private Tween _helpingHandMovementTween;
		/// <summary>
		/// Promise returned by the helping-hand move methods; CancelHelpingHandMovement fails it
		/// while it is still pending.
		/// </summary>
		private IPromise _helpingHandMoveCompleted;
		/// <summary>
		/// Bone being moved along the dog's eat path by HelpMoveBoneToMouth; cleared when that move
		/// is cancelled.
		/// </summary>
		private IBoneController _helpingHandBone;
		/// <summary>
		/// Built in Setup from the indices 0 to ExitAnimationVersionCount minus one; LeaveDogsBack
		/// draws exit animation indices from it.
		/// </summary>
		private ExhaustiveList<int> _exhaustiveExitAnimList;
		private bool _isCardClickable;
		/// <summary>
		/// Looked up once, on the first call to WalkBlurtsToRestPositions, then reused.
		/// </summary>
		private Renderer _blurtRestRegionRenderer;

		///<inheritdoc />
		public event DraggableEventHandler BlurtDragged;
		///<inheritdoc />
		public event BlurtStateChangedHandler BlurtStateChanged;
		///<inheritdoc />
		public event DraggableEventHandler BoneDragged;
		///<inheritdoc />
		public event ClickableEventHandler SubmitButtonClicked;
		///<inheritdoc />
		public event ClickableEventHandler CardClicked;

		/// <inheritdoc />
		public void ResetFirstSlot()
		{
			_scoreBoard.ResetFirstSlot();
		}
		/// <inheritdoc />
		public void AnimateFirstSlot()
		{
			_scoreBoard.AnimateFirstSlot();
		}

		/// <inheritdoc />
		public IPromise Setup(Transform transform, GameWorldData data, IScene scene, IContentSetPayload contentSet, Material boneMaterial, Material cardMaterial, Material scoreCardMaterial, string[] colorsBlacklist, BoxCollider deskCollider, SFXKeys sfxKeys)
		{
			// Stores every argument before the step chain starts, because the steps read these
			// fields rather than parameters.
			_transform = transform;
			_data = data;
			_scene = scene;
			_contentSet = contentSet;
			_colorsBlacklist = colorsBlacklist;
			_deskCollider = deskCollider;
			_sfxKeys = sfxKeys;

			_boneMaterial = boneMaterial;
			_cardMaterial = cardMaterial;
			_scoreCardMaterial = scoreCardMaterial;

			// dummy listeners to simulate null, move on later
			BlurtDragged = (e, m) => { };
			BlurtStateChanged = (e, m) => { };
			BoneDragged = (e, m) => { };
			SubmitButtonClicked = (e, m) => { };
			CardClicked = (e, m) => { };

			// Example: an ExitAnimationVersionCount of 5 gives the indices 0 to 4, which match the
			// five sound cases in LeaveDogsBack; with 0 the list is empty.
			IList<int> t = new List<int>();
			for (var i = 0; i < data.ExitAnimationVersionCount; i++)
			{
				t.Add(i);
			}
			_exhaustiveExitAnimList = new ExhaustiveList<int>(t, true);

			// The list order matters: SetupBlurts reads the material map from SetupBlurtMaterials;
			// SetupBlurtJumps needs the blurt factory from SetupBlurts; SetupBlurtGoals and
			// SetupBoneGoalHitbox read the dog from SetupDog; SetupGoalVfx needs the goal box
			// group from SetupBlurtGoals.
			Func<IPromise>[] functions = {
				ValidateData,
				SetupCameras,
				SetupShadowFactory,
				SetupDog,
				SetupBlurtMaterials,
				SetupBlurts,
				SetupLookAtFactory,
				SetupBlurtJumps,
				SetupBlurtGoals,
				SetupGoalVfx,
				SetupBones,
				SetupBoneGoalHitbox,
				SetupCards,
				SetupScoreBoard,
				SetupPathing,
				SetupRandomAnimation,
				SetupCelebrationVo,
				SetupSubmitButton,
				SetupRoundEndPositions
			};

			// Shrinks the helping hand to 60% scale on all axes for this game.
			HelpingHand.SetScaleOffset(new Vector3(.6f, .6f, .6f));

			// The returned promise settles after the steps have run in order; a step that returns
			// a failed promise, such as one from OnSetupException, makes the chain fail.
			return new Promise().Sequence(functions);
		}

		private IPromise ValidateData()
		{
			return Promise.Resolved();
		}

		/// <summary>
		/// Switches from the camera at CameraPath to the one at NewCameraPath, and keeps the latter
		/// as _camera. Each missing transform, including the level-end area, fails this step.
		/// </summary>
		private IPromise SetupCameras()
		{
			Transform cam = TransformUtilities.GetChild(_transform, _data.CameraPath, true);

			if (cam == null)
			{
				return OnSetupException("Camera transform not found. Exiting.");
			}

			// The old camera is deactivated before the new one is looked up, so if the new path is
			// missing, the scene is left with neither camera active.
			cam.gameObject.SetActive(false);

			Transform newCam = TransformUtilities.GetChild(_transform, _data.NewCameraPath, true);

			if (newCam == null)
			{
				return OnSetupException("Camera transform not found. Exiting.");
			}

			newCam.gameObject.SetActive(true);

			_camera = newCam.GetComponent<Camera>();

			// The level-end area is looked up here so that ShowMainArea and ShowLevelEndArea can
			// toggle it without further searches.
			_levelEndAreaGo = TransformUtilities.GetChildGameObject(_transform, _data.LevelEndAreaData.LevelEndAreaGoPath, true);

			if (_levelEndAreaGo == null)
			{
				return OnSetupException("Level-end transform not found. Exiting.");
			}

			return Promise.Resolved();
		}

		/// <summary>
		/// Gives the shadow factory the scene root, then loads the round and square shadow prefabs
		/// in parallel; the step resolves once both are handed to the factory.
		/// </summary>
		private IPromise SetupShadowFactory()
		{
			_shadowFactory.Setup(_scene.GameObject.transform);

			IPromise loadRoundShadowPromise = _contentLoadingService.CreateEntity(_scene, _data.RoundShadowPrefabKey).Chain(OnRoundShadowCreated);
			IPromise loadSquareShadowPromise = _contentLoadingService.CreateEntity(_scene, _data.ShadowSquarePrefabKey).Chain(OnSquareShadowLoaded);

			return PromiseUtilities.All(loadRoundShadowPromise, loadSquareShadowPromise);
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

		private IPromise SetupDog()
		{
			return _contentLoadingService.CreateEntity(_scene, _data.DogData.PrefabKey).Chain(CompleteSetupDog);
		}

		/// <summary>
		/// Places the dog under its spawn point, keeping its world transform, and then snaps it
		/// onto the spawn position. It builds the dog's MVC triple and routes its button clicks to
		/// SubmitButtonClicked.
		/// </summary>
		private IPromise CompleteSetupDog(IEntity entity)
		{
			var model = new DogModel(_data.DogData.DogViewData);

			Transform dogSpawn = TransformUtilities.GetChild(_transform, _data.DogData.SpawnLocation, true);

			entity.Transform.SetParent(dogSpawn, true);
			entity.Transform.position = dogSpawn.position;

			IMvcRequest mvcRequest = _unityMvcRequestFactory.Create().WithRootGameObject(entity.GameObject).WithModel(model);
			_dog = _mvcFactory.Create<IDogController, IDogModel, IDogView>(mvcRequest);

			_dog.ButtonClicked += OnSubmitButtonClicked;

			// The dog stays disabled until WalkDogToRestPosition enables it for its entrance walk.
			_dog.IsEnabled = false;

			return Promise.Resolved();
		}

		private IPromise SetupBlurtMaterials()
		{
			return _contentLoadingService.LoadContentItem<MaterialDictionary>(_contentSet, _data.BlurtsData.MaterialsMapKey)
					.Chain(OnBlurtMaterialsLoaded);
		}

		private IPromise OnBlurtMaterialsLoaded(MaterialDictionary materialDictionary)
		{
			_blurtMaterialsMap = materialDictionary;

			return Promise.Resolved();
		}

		private IPromise SetupBlurts()
		{
			return _contentLoadingService.CreateEntities(_scene, _data.BlurtsData.PrefabKeys).Chain(CompleteSetupBlurts);
		}

		/// <summary>
		/// Each loaded blurt entity becomes an inactive template under the world root; the factory
		/// clones from these prefabs with the materials map and the color blacklist.
		/// </summary>
		private IPromise CompleteSetupBlurts(IEntity[] entities)
		{
			_blurtFactory = _container.Resolve<IBlurtFactory>();

			var prefabs = new GameObject[entities.Length];
			for (var i = 0; i < entities.Length; i++)
			{
				IEntity entity = entities[i];
				entity.Transform.SetParent(_transform, false);
				GameObject prefab = entity.GameObject;
				prefab.SetActive(false);
				prefabs[i] = prefab;
			}

			_blurtFactory.Setup(prefabs, _transform, _blurtMaterialsMap, _colorsBlacklist);

			_blurtsGroup = _container.Resolve<IBlurtsGroupController>();
			// The group's drag and state events are relayed through this controller's own events
			// by OnBlurtDragged and OnBlurtStateChanged.
			_blurtsGroup.Setup(_sfxKeys);
			_blurtsGroup.Dragged += OnBlurtDragged;
			_blurtsGroup.BlurtStateChanged += OnBlurtStateChanged;

			// we need our hand to be directly above the blurt without any offset, and let the inspector setting decide how much it should move by
			_dragOffset = _data.DragOffsetInInches;

			return Promise.Resolved();
		}

		private IPromise SetupBlurtJumps()
		{
			return _contentLoadingService.LoadContentItem<BlurtJumpCurve>(_contentSet, _data.BlurtsData.JumpCurveInfoKey)
				.Chain(OnBlurtJumpLoaded);
		}

		private IPromise OnBlurtJumpLoaded(BlurtJumpCurve jumpCurve)
		{
			_blurtFactory.DefaultJumpCurve = jumpCurve;

			return Promise.Resolved();
		}

		/// <summary>
		/// Wraps each of the dog's goal objects in a goal box controller, all built from the same
		/// default view data. The array index becomes the goal index that placement, hit tests and
		/// the helping hand use. A dog with no goal objects fails this step.
		/// </summary>
		private IPromise SetupBlurtGoals()
		{
			GameObject[] goals = _dog.BlurtGoalGameObjects;
			if (goals.Length == 0)
			{
				return OnSetupException("No goal hitboxes set for blurts. Exiting.");
			}
			var goalBoxControllers = new IGoalBoxController[goals.Length];
			for (var i = 0; i < goals.Length; i++)
			{
				GameObject goal = goals[i];

				var model = new GoalBoxModel(_data.GoalBoxData.DefaultGoalBoxViewData);
				IMvcRequest mvcRequest = _unityMvcRequestFactory.Create().WithRootGameObject(goal).WithModel(model);
				goalBoxControllers[i] = _mvcFactory.Create<IGoalBoxController, IGoalBoxModel, IGoalBoxView>(mvcRequest);
			}

			_goalBoxGroup = _container.Resolve<IGoalBoxGroupController>();
			_goalBoxGroup.Setup(_sfxKeys);
			_goalBoxGroup.Goals = goalBoxControllers;

			return Promise.Resolved();
		}

		/// <summary>
		/// Loads the pulse and burst effects in parallel; Chain passes the effect type on to
		/// CompleteSetupGoalVfx so that each object is registered under its own type.
		/// </summary>
		private IPromise SetupGoalVfx()
		{
			IPromise pulseVfx = _contentLoadingService.CreateEntity(_scene, _data.GoalBoxData.PulseVfxKey)
				.Chain(CompleteSetupGoalVfx, GoalBoxVfxType.Pulse);

			IPromise burstVfx = _contentLoadingService.CreateEntity(_scene, _data.GoalBoxData.BurstVfxKey)
				.Chain(CompleteSetupGoalVfx, GoalBoxVfxType.Burst);

			return PromiseUtilities.All(pulseVfx, burstVfx);
		}
		private IPromise CompleteSetupGoalVfx(IEntity vfxEntity, GoalBoxVfxType type)
		{
			// Effects start hidden; the goal box group shows them when PlayVfx is called.
			vfxEntity.GameObject.SetActive(false);

			_goalBoxGroup.SetVfx(type, vfxEntity.GameObject);

			return Promise.Resolved();
		}

		private IPromise SetupPathing()
		{
			return _contentLoadingService.LoadContentItems<WalkStyle>(_contentSet, _data.BlurtsData.NormalWalkStyleKeys)
				.Chain(OnNormalWalkStylesLoaded);
		}

		private IPromise OnNormalWalkStylesLoaded(WalkStyle[] walkStyles)
		{
			_walkerFactory.SetupNormalStyles(walkStyles);

			return Promise.Resolved();
		}

		private IPromise SetupRandomAnimation()
		{
			return PromiseUtilities.All(_contentLoadingService.LoadContentItems<RandomAnimBehaviorData>(_contentSet, _data.BlurtsData.RandomAnimationKeys).Chain(OnRandomAnimationsLoaded));
		}

		private IPromise OnRandomAnimationsLoaded(RandomAnimBehaviorData[] randomAnimBehaviorData)
		{
			_randomAnimationFactory.Setup(randomAnimBehaviorData);

			return Promise.Resolved();
		}

		private IPromise SetupLookAtFactory()
		{
			var lookAtTargetModel = new LookAtTargetModel(_data.BlurtsData.LookAtViewData);
			_lookAtTargetFactory.Setup(lookAtTargetModel);

			return Promise.Resolved();
		}

		/// <summary>
		/// The intro bones pile controller is set up here with its anchor transform, while the
		/// bones themselves are only created later by GenerateBones.
		/// </summary>
		private IPromise SetupBones()
		{
			Transform bonesPileGo = TransformUtilities.GetChild(_transform, _data.BonesData.PushBoneGoPath, true);

			_introBonesPileController = _container.Resolve<IIntroBonesPileController>();
			_introBonesPileController.Setup(bonesPileGo, _data.BonesData.IntroBonesPileData);

			return _contentLoadingService.CreateEntity(_scene, _data.BonesData.PrefabKey).Chain(CompleteSetupBones);
		}

		/// <summary>
		/// The bone entity is kept inactive under the world root as the template that the bone
		/// factory clones, along with the shadow data and bone material.
		/// </summary>
		private IPromise CompleteSetupBones(IEntity entity)
		{
			entity.Transform.SetParent(_transform, false);
			GameObject prefab = entity.GameObject;
			prefab.SetActive(false);

			_boneFactory = _container.Resolve<IBoneFactory>();
			_boneFactory.Setup(prefab, _transform, _data.BonesData.ShadowViewData, _boneMaterial);

			return Promise.Resolved();
		}

		/// <summary>
		/// Reads the mouth hitbox from the dog, so this step must run after SetupDog.
		/// </summary>
		private IPromise SetupBoneGoalHitbox()
		{
			Transform boneGoalTransform = _dog.BoneGoalTransform;
			if (boneGoalTransform == null)
			{
				return OnSetupException("Hitbox not found. Exiting.");
			}
			_boneGoalHitbox = boneGoalTransform.GetComponent<Renderer>();

			return Promise.Resolved();
		}

		private IPromise SetupCards()
		{
			return _contentLoadingService.CreateEntity(_scene, _data.CardsData.PrefabKey).Chain(CompleteSetupCards);
		}

		/// <summary>
		/// The card entity is kept inactive as the template that the card factory clones in
		/// GenerateCard.
		/// </summary>
		private IPromise CompleteSetupCards(IEntity entity)
		{
			entity.Transform.SetParent(_transform, false);
			GameObject prefab = entity.GameObject;
			prefab.SetActive(false);

			_cardFactory = _container.Resolve<ICardFactory>();
			_cardFactory.Setup(prefab, _transform, _data.CardsData.CardViewData, _cardMaterial);

			return Promise.Resolved();
		}

		private IPromise SetupScoreBoard()
		{
			return _contentLoadingService.CreateEntity(_scene, _data.LevelEndAreaData.ScoreBoardKey).Chain(CompleteSetupScoreBoard);
		}

		/// <summary>
		/// The score board is parented to the scene root rather than to the world root, keeping its
		/// world transform, and is then moved onto the spawn location from the level-end data.
		/// </summary>
		private IPromise CompleteSetupScoreBoard(IEntity entity)
		{
			var model = new ScoreBoardModel(_data.LevelEndAreaData.ScoreBoardViewData);

			Transform scoreboardSpawn = TransformUtilities.GetChild(_transform, _data.LevelEndAreaData.ScoreBoardSpawnLocation, true);

			entity.Transform.SetParent(_scene.GameObject.transform, true);
			entity.Transform.position = scoreboardSpawn.position;

			IMvcRequest mvcRequest = _unityMvcRequestFactory.Create().WithRootGameObject(entity.GameObject).WithModel(model);
			_scoreBoard = _mvcFactory.Create<IScoreBoardController, IScoreBoardModel, IScoreBoardView>(mvcRequest);
			_scoreBoard.SetMaterials(_cardMaterial, _scoreCardMaterial);
			return Promise.Resolved();
		}

		private IPromise SetupCelebrationVo()
		{
			return Promise.Resolved();
		}

		private IPromise SetupSubmitButton()
		{
			return Promise.Resolved();
		}

		/// <summary>
		/// Creates one celebration controller per path in LevelEndBlurtPositionPathsByCount. The
		/// outer index i is passed as count i + 1, so paths in slot 0 are set up for one blurt, and
		/// paths in slot 2 for three.
		/// </summary>
		private IPromise SetupRoundEndPositions()
		{
			_roundEndTransform = TransformUtilities.GetChild(_transform, _data.LevelEndAreaData.RoundEndPosition, true);
			if (_roundEndTransform == null)
			{
				return OnSetupException("Round end position not found. Exiting.");
			}

			_celebrationControllers = new List<IBlurtCelebrationController>();

			for (var i = 0; i < _data.LevelEndAreaData.LevelEndBlurtPositionPathsByCount.Length; i++)
			{
				var paths = _data.LevelEndAreaData.LevelEndBlurtPositionPathsByCount[i];
				for (var j = 0; j < paths.Length; j++)
				{
					var transform = TransformUtilities.GetChild(_transform, paths[j], true);
					IBlurtCelebrationController celebrationController = _container.Resolve<IBlurtCelebrationController>();
					celebrationController.Setup(transform, i + 1, _data.LevelEndAreaData.DefaultCelebrationViewData);
					_celebrationControllers.Add(celebrationController);
				}
			}

			return Promise.Resolved();
		}

		/// <summary>
		/// Logs the message as fatal and returns a failed promise, so the setup step fails without
		/// throwing.
		/// </summary>
		private IPromise OnSetupException(string exceptionMessage)
		{
			_logService.Fatal(exceptionMessage);

			return Promise.Failed(new Exception(exceptionMessage));
		}

		///<inheritdoc />
		public void Pause()
		{
			_scoreBoard.Pause();
			_helpingHandService.Pause();
		}
		/// <inheritdoc />
		public void Resume()
		{
			_scoreBoard.Resume();
			_helpingHandService.Resume();
		}

		/// <inheritdoc />
		public IPromise WalkDogToRestPosition()
		{
			// The dog walks from its spawn point to its rest point over this many seconds, with
			// the entrance sound starting as it moves.
			const float duration = 4f;

			Transform spawnTransform = TransformUtilities.GetChild(_transform, _data.DogData.SpawnLocation, true);

			Vector3 startPos = spawnTransform.position;
			Transform targetTransform = TransformUtilities.GetChild(_transform, _data.DogData.RestLocation, true);
			Vector3 endPos = targetTransform.position;

			_dog.IsEnabled = true;
			_gameAudioService.Play(_sfxKeys.EntranceDog);
			return _dog.Move(startPos, endPos, duration);
		}

		/// <inheritdoc />
		public bool IsBoneProjectedOnDogMouth(IBoneController bone)
		{
			// Projects the bone to the screen and casts a camera ray through that point, so the
			// test is whether the bone appears over the mouth hitbox from the camera's view, not
			// whether the two actually overlap in 3D.
			var boneRay = _camera.ScreenPointToRay(_camera.WorldToScreenPoint(bone.Position));
			return _cameraVectorResolver.IsRayIntersectingBounds(boneRay, _boneGoalHitbox.bounds);
		}

		private void OnSubmitButtonClicked(object sender, ClickableEventArgs args)
		{
			SubmitButtonClicked(sender, args);
		}

		/// <inheritdoc />
		public void SetDogDividersVisibility(bool toShow)
		{
			_dog.AreDividersShown = toShow;
		}

		/// <inheritdoc />
		public IPromise MakeDogPlayExpression(DogExpression expression)
		{
			// Each listed expression starts its sound before the animation; any other expression
			// plays silently.
			switch (expression)
			{
				case DogExpression.ReleaseJaw:
					_gameAudioService.Play(_sfxKeys.DogHeadTurnMouthOpen);
					break;
				case DogExpression.Chomp:
					_gameAudioService.Play(_sfxKeys.DogBoneChew);
					break;
				case DogExpression.DropEars:
					_gameAudioService.Play(_sfxKeys.WA);
					break;
				case DogExpression.Celebration:
					_gameAudioService.Play(_sfxKeys.DogPant);
					break;
				default:
					break;
			}
			return _dog.PlayExpression(expression);
		}

		/// <inheritdoc />
		public void SetSubmitButtonEnabled(bool toEnable, bool alsoUpdateButtonView = true)
		{
			_dog.SetButtonEnabled(toEnable, alsoUpdateButtonView);
		}

		/// <inheritdoc />
		public void PlaySubmitButtonAttractVfx(bool toPlay, bool stayLooping = false)
		{
			_dog.PlayButtonAttractVfx(toPlay, stayLooping);
		}

		/// <inheritdoc />
		public void EnableSeekBar(bool toEnable)
		{
			_dog.IsSeekBarRevealed = toEnable;
		}

		/// <inheritdoc />
		public IPromise PlaySeekBar(string word, bool isDirectionForward)
		{
			return _dog.PlaySeekBar(word, isDirectionForward);
		}

		/// <inheritdoc />
		public void GenerateBlurts(string[] soundIds, bool closeToEachOther)
		{
			// Every blurt gets the same default view data; only the sound id set afterwards tells
			// them apart.
			var blurtViewDatas = new BlurtViewData[soundIds.Length];
			for (var i = 0; i < blurtViewDatas.Length; i++)
			{
				blurtViewDatas[i] = _data.BlurtsData.DefaultBlurtViewData;
			}

			// Tutorial rounds use the close-together spawn regions. One random point is taken
			// inside each region's renderer bounds, so the number of spawn positions equals the
			// number of regions.
			var spawnRegions = closeToEachOther ? _data.BlurtsData.TutorialSpawnRegionPaths : _data.BlurtsData.NormalSpawnRegionPaths;
			var spawnPositions = new Vector3[spawnRegions.Length];

			for (var i = 0; i < spawnRegions.Length; i++)
			{
				Renderer region = TransformUtilities.GetChild(_transform, spawnRegions[i], true).GetComponent<Renderer>();
				spawnPositions[i] = region.bounds.GetRandomContainedPoint();
			}

			IBlurtController[] blurts = _blurtFactory.CreateDistinctBlurts(blurtViewDatas, spawnPositions);
			// soundIds is indexed by blurt position, so it needs at least as many entries as the
			// factory returns blurts.
			for (var i = 0; i < blurts.Length; i++)
			{
				blurts[i].SoundId = soundIds[i];
				blurts[i].ForceDesyncAnimator();
				blurts[i].IsRigidBodyEnabled = true;
				blurts[i].SFXKeys = _sfxKeys;
			}
			// Turns off physics collisions between objects on layer 19 and each other, for the
			// whole scene, before the group takes over the blurts.
			Physics.IgnoreLayerCollision(19, 19, true);
			_blurtsGroup.SetBlurts(blurts);
		}

		/// <inheritdoc />
		public IBlurtController GetBlurtBySound(string soundId)
		{
			return _blurtsGroup.GetBlurtBySound(soundId);
		}

		/// <inheritdoc />
		public IPromise MakeBlurtsPlayExpression(BlurtExpression expression, bool onlyUnplacedBlurts = false, bool randomizeTime = true)
		{
			return _blurtsGroup.MakeBlurtsPlayExpression(expression, onlyUnplacedBlurts, randomizeTime);
		}

		/// <inheritdoc />
		public void SetAllBlurtsStates(BlurtState state)
		{
			_blurtsGroup.SetStatesAll(state);
		}

		/// <inheritdoc />
		public bool TryPlaceBlurtAtGoal(IBlurtController blurt, int index, float jumpStrength, out IBlurtController blurtToRemove, out IPromise lerpPromise, bool forceRemove = false)
		{
			return _goalBoxGroup.TryPlaceBlurtAtGoal(blurt, index, jumpStrength, out blurtToRemove, out lerpPromise, forceRemove);
		}

		/// <inheritdoc />
		public bool RemoveBlurtFromAnyGoal(IBlurtController blurt)
		{
			return _goalBoxGroup.RemoveBlurtFromAnyGoal(blurt);
		}

		/// <inheritdoc />
		public IBlurtController[] GetBlurtPlacedStates()
		{
			return _goalBoxGroup.GetBlurtPlacedStates();
		}

		/// <inheritdoc />
		public List<string> GetBlurtPlacedPhonemes()
		{
			// Goal slots can be empty; null entries are skipped. Example: placed blurts with
			// sounds k, null, t give "/k/", "/t/".
			IBlurtController[] blurtStates = _goalBoxGroup.GetBlurtPlacedStates();
			var phonemes = new List<string>();
			for (var i = 0; i < blurtStates.Length; i++)
			{
				if (blurtStates[i] != null)
				{
					phonemes.Add("/"+blurtStates[i].SoundId+"/");
				}
			}
			return phonemes;
		}

		/// <inheritdoc />
		public List<IBlurtController> GetAllBlurts()
		{
			return _blurtsGroup.GetAllBlurts();
		}

		/// <inheritdoc />
		public List<IBlurtController> GetUnplacedBlurts()
		{
			return _blurtsGroup.GetUnplacedBlurts();
		}

		/// <inheritdoc />
		public void MoveBlurtToScreenPosProjectedOnDefaultPlane(IBlurtController blurt, Vector2 screenPosition)
		{
			// The plane faces the z axis through the blurt's default position, so the projected
			// point always keeps that default z, whatever the pointer does. Example: a default z
			// of 2 means every drag position has z = 2.
			var plane = new Plane(Vector3.forward, _blurtsGroup.DefaultPositions[blurt]);
			screenPosition += _dragOffset;
			var projection = _cameraVectorResolver.GetScreenPointProjectionOnPlane(_camera, screenPosition, plane);
			// When the camera ray misses the plane, the blurt is left where it is.
			if (projection.Key)
			{
				// Away from the desk, the blurt follows the pointer freely; while touching the
				// desk it can rise, but a lower target only changes x and z, so it cannot sink
				// into the desk.
				if (!_deskCollider.bounds.Intersects(blurt.Collider.bounds))
				{
					blurt.RootPosition = projection.Value;
					return;
				}

				if (projection.Value.y > blurt.RootPosition.y)
				{
					blurt.RootPosition = projection.Value;
					return;
				}

				blurt.RootPosition = new Vector3(projection.Value.x, blurt.RootPosition.y, projection.Value.z);
			}
		}

		/// <inheritdoc />
		public IPromise WalkBlurtToDefaultPlane(IBlurtController blurt, bool alsoTranslateToDefaultRegion = false)
		{
			_gameAudioService.Play(_sfxKeys.BlurtDrop);
			blurt.IsRigidBodyEnabled = false;
			Vector3 blurtWorldPos = blurt.RootPosition;
			if (alsoTranslateToDefaultRegion) blurtWorldPos = _blurtsGroup.DefaultPositions[blurt];
			var screenPos = _camera.WorldToScreenPoint(blurtWorldPos);
			var plane = new Plane(Vector3.forward, _blurtsGroup.DefaultPositions[blurt]);
			var projection = _cameraVectorResolver.GetScreenPointProjectionOnPlane(_camera, screenPos, plane);
			if (projection.Key)
			{
				return blurt.WalkToTarget(projection.Value, true);
			}

			return Promise.Resolved();
		}

		/// <inheritdoc />
		public IPromise JumpBlurtToDefaultPlane(IBlurtController blurt, float jumpStrength, float jumpDuration, bool alsoTranslateToDefaultRegion = false)
		{
			// Works like WalkBlurtToDefaultPlane but jumps with the given strength and duration,
			// and plays the jump expression instead of the drop sound.
			blurt.IsRigidBodyEnabled = false;
			Vector3 blurtWorldPos = blurt.RootPosition;
			if (alsoTranslateToDefaultRegion) blurtWorldPos = _blurtsGroup.DefaultPositions[blurt];
			var screenPos = _camera.WorldToScreenPoint(blurtWorldPos);
			var plane = new Plane(Vector3.forward, _blurtsGroup.DefaultPositions[blurt]);
			var projection = _cameraVectorResolver.GetScreenPointProjectionOnPlane(_camera, screenPos, plane);
			if (projection.Key)
			{
				blurt.PlayExpression(BlurtExpression.NormalJump);
				return blurt.JumpToTarget(projection.Value, jumpStrength, jumpDuration);
			}

			return Promise.Resolved();
		}

		/// <inheritdoc />
		public IPromise WalkBlurtsToRestPositions(bool shouldLineUp)
		{
			if (_blurtRestRegionRenderer == null)
			{
				_blurtRestRegionRenderer = TransformUtilities.GetChild(_transform, _data.BlurtsData.RestRegionMarkerPath, true).GetComponent<Renderer>();
			}

			Bounds bounds = _blurtRestRegionRenderer.bounds;
			// Line-up mode draws one z inside the rest region and gives it to the group, while the
			// other mode passes the region's full z range to the group.
			if (shouldLineUp)
			{
				// a "range random" will bunch all the blurts together, a "fixed random" will make them line-up
				float zValue = MathUtilities.GetRandom(bounds.min.z, bounds.max.z);
				return _blurtsGroup.MoveBlurtsToRegionWithZ(zValue);
			}
			var zRange = new KeyValuePair<float, float>(bounds.min.z, bounds.max.z);
			return _blurtsGroup.MoveBlurtsToRegionWithZ(zRange);
		}

		/// <inheritdoc />
		public IPromise PopulateCelebrationSequence()
		{
			IBlurtCelebrationController controller = GetAvailableCelebrationController();
			// The loop ends only once every controller reports itself unavailable, so each pass
			// must use up that controller's free slots; the promise is already resolved when it is
			// returned.
			while (controller != null)
			{
				KeyValuePair<Transform, Transform>[] transforms = controller.GetAllAvailableTransformPairs(true);
				_blurtsGroup.MoveFinishedBlurtsToCelebrationSequence(transforms);

				controller = GetAvailableCelebrationController();
			}

			return Promise.Resolved();
		}

		private IBlurtCelebrationController GetAvailableCelebrationController()
		{
			// Returns the first available controller in setup order, or null when none is left.
			foreach (IBlurtCelebrationController controller in _celebrationControllers)
			{
				if (controller.IsAvailable()) return controller;
			}

			return null;
		}

		/// <inheritdoc />
		public void SetAllBlurtsDraggableEnabled(bool toEnable)
		{
			_blurtsGroup.SetAllDraggablesEnabled(toEnable);
		}

		private void OnBlurtDragged(object sender, DraggableEventArgs args)
		{
			BlurtDragged(sender, args);
		}

		private void OnBlurtStateChanged(object sender, BlurtStateChangedArgs args)
		{
			BlurtStateChanged(sender, args);
		}

		/// <inheritdoc />
		public IPromise SetBlurtsLookAtTarget(IBlurtController blurt, bool onlyUnplacedBlurts)
		{
			_blurtsGroup.MakeAllLookAt(blurt, onlyUnplacedBlurts);
			return Promise.Resolved();
		}

		/// <inheritdoc />
		public KeyValuePair<bool, int> IsBlurtProjectedOnAnyGoalBox(IBlurtController blurt)
		{
			// Casts a ray from the camera through the blurt centre's screen point and returns the
			// first goal, in array order, whose bounds it crosses. Example: hits on goals 1 and 2
			// give (true, 1); no hit gives (false, -1).
			var blurtRay = _camera.ScreenPointToRay(_camera.WorldToScreenPoint(blurt.CenterPosition));
			for (var i = 0; i < _goalBoxGroup.Goals.Length; i++)
			{
				IGoalBoxController goalBoxController = _goalBoxGroup.Goals[i];
				if (_cameraVectorResolver.IsRayIntersectingBounds(blurtRay, goalBoxController.Bounds))
				{
					return new KeyValuePair<bool, int>(true, i);
				}
			}

			return new KeyValuePair<bool, int>(false, -1);
		}

		/// <inheritdoc />
		public IPromise PlayBlurtsLinking(bool toLink)
		{
			IBlurtController[] blurts = GetBlurtPlacedStates();
			var promises = new IPromise[blurts.Length];
			// The linking animations of all placed blurts run together, and the returned promise
			// waits for all of them.
			for (var i = 0; i < blurts.Length; i++)
			{
				int index = i;
				promises[index] = blurts[index].PlayLinkAnimation(toLink);
			}

			return PromiseUtilities.All(promises);
		}

		/// <inheritdoc />
		public IPromise MoveBlurtsToDogsBack()
		{
			return _blurtsGroup.MoveBlurtsToDogsBack();
		}

		/// <inheritdoc />
		public IPromise PlayBlurtUnison(string word)
		{
			return _blurtsGroup.PlayUnison(word);
		}

		/// <inheritdoc />
		public IPromise LeaveDogsBack(bool isSuccess)
		{
			// The same drawn index drives the exit sound, the blurts group and the dog, so all
			// three play the same exit version. Indices above 4 play no sound.
			int exitAnimIndex = _exhaustiveExitAnimList.GetRandom();

			switch (exitAnimIndex)
			{
				case 0:
					_gameAudioService.Play(_sfxKeys.ExitTailSlide);
					break;
				case 1:
					_gameAudioService.Play(_sfxKeys.ExitEarHop);
					break;
				case 2:
					_gameAudioService.Play(_sfxKeys.ExitFlip);
					break;
				case 3:
					_gameAudioService.Play(_sfxKeys.ExitGrabCard);
					break;
				case 4:
					_gameAudioService.Play(_sfxKeys.ExitTotem);
					break;
				default:
					break;
			}
			return PromiseUtilities.All(_blurtsGroup.LeaveDogsBack(isSuccess, exitAnimIndex), _dog.MakeBlurtsLeave(exitAnimIndex));
		}

		/// <inheritdoc />
		public void SetBlurtIdleBreaksEnabled(bool toEnable)
		{
			_blurtsGroup.SetBlurtIdleBreaksEnabled(toEnable);
		}

		/// <inheritdoc />
		public IPromise ShuffleBlurtsOrder(bool forward)
		{
			return _blurtsGroup.ShuffleOrder(forward);
		}

		private void OnBoneDragged(object sender, DraggableEventArgs args)
		{
			BoneDragged(sender, args);
		}

		/// <inheritdoc />
		public void GenerateCard(string word, Sprite sprite)
		{
			// Each call creates a new card and replaces the reference; the card goes into the
			// dog's card container and gets the last IsCardClickable value.
			_card = _cardFactory.Create();
			_card.Word = word;
			_card.Sprite = sprite;
			_card.SetParent(_dog.CardContainerTransform, true);
			_card.Clicked += OnCardClicked;
			_card.IsClickable = _isCardClickable;
		}

		/// <inheritdoc />
		public void MakeDogShowSpawnedCard()
		{
			_dog.SpawnCard();
		}

		/// <inheritdoc />
		public void SetCardState(CardState cardState)
		{
			// Both visible states play the pop sound; every state is passed on to both the dog and
			// the card.
			switch (cardState)
			{
				case CardState.SpriteVisible:
				case CardState.FullyVisible:
					_gameAudioService.Play(_sfxKeys.CardPop);
					break;
				default: break;
			}

			_dog.UpdateCardState(cardState);
			_card.State = cardState;
		}

		/// <inheritdoc />
		public IPromise MoveCardToRoundEndPosition(float tweenDuration)
		{

			// The move fails with an exception when the score board has no free slot. Otherwise
			// the card jumps and rotates to the slot over the given duration, and
			// OnCardFullMovementCompleted marks it Completed once both tweens finish.
			var promise = new Promise();
			_card.SetParent(_transform, false);
			if (_scoreBoard.TryPlaceCard(_card, out Transform submitTransform))
			{
				IPromise movePromise = _card.JumpToPosition(submitTransform, .05f, tweenDuration, _scoreBoard.IsTutorial);
				IPromise rotatePromise = _card.RotateToValue(submitTransform.rotation, tweenDuration);
				promise = new Promise().All(movePromise, rotatePromise).Chain(OnCardFullMovementCompleted);
			}
			else promise.Fail(new Exception("Card could not be placed on ScoreBoard."));

			return promise;
		}

		private void OnCardClicked(object sender, ClickableEventArgs args)
		{
			// The dog's card animation starts before the click is passed on to CardClicked
			// listeners.
			_dog.PlayCardAnimation();
			CardClicked(sender, args);
		}

		/// <inheritdoc />
		public void DestroyCard()
		{
			// Clearing the field means the card-based methods need a new GenerateCard call before
			// they are used again.
			_card.Destroy();
			_card = null;
		}

		private IPromise OnCardFullMovementCompleted()
		{
			SetCardState(CardState.Completed);
			return Promise.Resolved();
		}

		/// <inheritdoc />
		public IPromise PlayGoalVfx(int[] goalIndices, GoalBoxVfxType type)
		{
			return _goalBoxGroup.PlayVfx(goalIndices, type);
		}

		/// <inheritdoc />
		public void StopAllGoalVfx()
		{
			_goalBoxGroup.StopAllVfx();
		}

		/// <inheritdoc />
		public void StopGoalVfx(GoalBoxVfxType vfxType)
		{
			_goalBoxGroup.StopVfx(vfxType);
		}

		/// <inheritdoc />
		public IPromise HelpMoveBoneToMouth(IBoneController bone, bool alsoMoveBone = true)
		{
			// With a bone, the bone itself follows the dog's eat path over 1.5 seconds while held,
			// and a cancel request on the returned promise runs CancelHelpingHandMovement. Without
			// a bone, only the hand tweens to the mouth over 0.5 seconds, and the promise is
			// resolved at once instead of waiting for the tween.
			if (alsoMoveBone)
			{
				_helpingHandBone = bone;
				_helpingHandMoveCompleted = bone.MoveAlongPath(_dog.GetEatWayPoints(), 1.5f);
				bone.State = BoneState.Held;
				_coroutineService.Run(OnBoneMoveUpdated(bone));
				_helpingHandMoveCompleted.CancelRequested += (e, m) => { CancelHelpingHandMovement(); };
			}
			else
			{
				Vector3 boneToMouthStart = bone.Position;
				Vector3 boneToMouthEnd = _dog.BoneGoalTransform.position;
				_helpingHandMoveCompleted = new Promise();
				HelpingHand.TweenFromTo(boneToMouthStart, boneToMouthEnd, .5f, true, true);
				_helpingHandMoveCompleted.Resolve();
			}

			return _helpingHandMoveCompleted;
		}

		private IEnumerator<float> OnBoneMoveUpdated(IBoneController bone)
		{
			// Yields a single value and then ends.
			yield return 0;
		}

		/// <inheritdoc />
		public IPromise HelpMoveBlurtToGoal(IBlurtController blurt, int goalIndex)
		{
			// The blurt turns to face the goal while the hand tweens from the blurt's centre to
			// the goal's root over 0.5 seconds; the returned promise is already resolved.
			Vector3 blurtToGoalStart = blurt.CenterPosition;
			Vector3 blurtToGoalEnd = _goalBoxGroup.Goals[goalIndex].RootPosition;
			blurt.LookAt(_goalBoxGroup.Goals[goalIndex].Transform);
			_helpingHandMoveCompleted = new Promise();
			HelpingHand.TweenFromTo(blurtToGoalStart, blurtToGoalEnd, .5f, true, true);
			_helpingHandMoveCompleted.Resolve();
			_helpingHandMoveCompleted.CancelRequested += (e, m) => { CancelHelpingHandMovement(); };

			return _helpingHandMoveCompleted;
		}

		/// <inheritdoc />
		public IPromise HoverHelpingHandOnBlurt(IBlurtController blurt, bool loop = false)
		{
			return HelpingHand.Show(blurt.CenterPosition, loop);
		}

		/// <inheritdoc />
		public void HoverHelpingHandOnSubmitButton()
		{
			// Loops the hover over the dog's submit button position; unlike
			// HoverHelpingHandOnBlurt, this returns no promise.
			HelpingHand.Show(_dog.SubmitButtonPosition, true);
		}

		/// <inheritdoc />
		public void CancelHelpingHandMovement()
		{
			// Hides the hand and stops any bone move or tween it started. A pending move promise
			// fails with PromiseCanceledException, while settled promises are left as they are.
			HelpingHand.Hide();
			if (_helpingHandBone != null)
			{
				_helpingHandBone.CancelAllMoves();
				_helpingHandBone = null;
			}
			if (_helpingHandMovementTween != null)
			{
				_helpingHandMovementTween.Kill();
				_helpingHandMovementTween = null;
			}
			if (_helpingHandMoveCompleted != null && _helpingHandMoveCompleted.State == PromiseState.Pending)
			{
				_helpingHandMoveCompleted.Fail(new PromiseCanceledException());
			}
		}

		/// <inheritdoc />
		public void ShowMainArea()
		{
			Transform cameraTransform = _camera.transform;
			// Both camera spots come from the CameraPositions component on the camera object; the
			// pose is copied, not parented.
			Transform cameraTransformPosition = _camera.GetComponent<CameraPositions>().MainAreaTransform;

			cameraTransform.position = cameraTransformPosition.position;
			cameraTransform.rotation = cameraTransformPosition.rotation;

			_levelEndAreaGo.SetActive(false);
		}

		/// <inheritdoc />
		public void ShowLevelEndArea()
		{
			// The old scoring camera is optional: it is turned off only when its path resolves.
			Transform oldScoringCamGo = TransformUtilities.GetChild(_transform, _data.OldScoreCamera, true);
			if (oldScoringCamGo != null)
			{
				oldScoringCamGo.gameObject.SetActive(false);
			}

			Transform cameraTransform = _camera.transform;
			Transform cameraTransformPosition = _camera.GetComponent<CameraPositions>().EndAreaTransform;

			cameraTransform.position = cameraTransformPosition.position;
			cameraTransform.rotation = cameraTransformPosition.rotation;
			_levelEndAreaGo.SetActive(true);
		}

		/// <inheritdoc />
		public void SetAllBonesDraggableEnabled(bool toEnable)
		{
			_bonesGroup.SetAllDraggablesEnabled(toEnable);
		}

		/// <inheritdoc />
		public void SetAllBonesKinematicEnabled(bool isKinematic)
		{
			_bonesGroup.SetAllKinematic(isKinematic);
		}

		/// <inheritdoc />
		public IPromise GenerateBones(int count)
		{
			// The pile prefab key is built by formatting the count into the key format, so each
			// bone count has its own pile prefab. Then, in order, the bones are created, the intro
			// blurt is spawned and the pile animation plays.
			return _contentLoadingService.CreateEntity(_scene, string.Format(_data.BonesData.TreatsPileCountPrefabKeyFormat, count))
				.Chain(OnBonesPileEntityCreated, count).Chain(SpawnIntroBlurt).Chain(PlayIntroBonePileAnimation);
		}

		private IPromise OnBonesPileEntityCreated(IEntity entity, int count)
		{
			GameObject bonesPileGo = entity.GameObject;
			_introBonesPileController.AttachBonesPile(bonesPileGo);

			// Each bone takes the pile's next free spawn point and is attached there in the Held
			// state; PlayIntroBonePileAnimation later moves them all to Idle.
			var bones = new IBoneController[count];
			for (var i = 0; i < count; i++)
			{
				Transform spawnTransform = _introBonesPileController.GetNextAvailableSpawnPosition();
				IBoneController bone = _boneFactory.Create(spawnTransform.position, spawnTransform.rotation);
				bone.State = BoneState.Held;
				_introBonesPileController.AttachBoneToSpawnPosition(bone);

				bones[i] = bone;
			}

			return OnBonesGenerated(bones);
		}

		private IPromise OnBonesGenerated(IBoneController[] bones)
		{
			// A new bones group is resolved for each GenerateBones call; dragging starts disabled
			// until SetAllBonesDraggableEnabled turns it on.
			_bonesGroup = _container.Resolve<IBonesGroupController>();
			_bonesGroup.SetBones(bones);
			_bonesGroup.Dragged += OnBoneDragged;
			SetAllBonesDraggableEnabled(false);

			return Promise.Resolved();
		}

		private IPromise SpawnIntroBlurt()
		{
			BlurtViewData blurtViewData = _data.BlurtsData.DefaultBlurtViewData;
			Transform spawnTransform = _introBonesPileController.BlurtAttachTransform;
			IBlurtController blurt = _blurtFactory.Create(blurtViewData, spawnTransform.position);
			blurt.SetAsIntroBlurt();
			_introBonesPileController.AttachBlurt(blurt);

			return Promise.Resolved();
		}

		private IPromise PlayIntroBonePileAnimation()
		{
			_bonesGroup.SetAllStates(BoneState.Idle);
			// The pile movement sound starts 0.2 seconds after the animation, without holding up
			// the returned promise.
			_waitPromiseService.Run(.2f, "soundhound.coroutines").Then(() => _gameAudioService.Play(_sfxKeys.EntranceBonePileMove));
			return _introBonesPileController.PlayAnimation().Chain(() => Promise.Resolved());
		}

		/// <inheritdoc />
		public void MoveBoneToScreenPosProjectedOnDefaultPlane(IBoneController bone, Vector2 screenPosition)
		{
			// Same desk rule as the blurt drag: the plane through the group's default position
			// fixes z, and while the bone touches the desk it can rise but not sink.
			var plane = new Plane(Vector3.forward, _bonesGroup.DefaultPosition);
			screenPosition += _dragOffset;
			KeyValuePair<bool, Vector3> boneProjection = _cameraVectorResolver.GetScreenPointProjectionOnPlane(_camera, screenPosition, plane);

			if (!_deskCollider.bounds.Intersects(bone.Collider.bounds))
			{
				bone.Position = boneProjection.Value;
				return;
			}

			if (boneProjection.Value.y > bone.Position.y)
			{
				bone.Position = boneProjection.Value;
				return;
			}

			bone.Position = new Vector3(boneProjection.Value.x, bone.Position.y, boneProjection.Value.z);
		}

		/// <inheritdoc />
		public IBoneController GetRandomIdleBone()
		{
			return _bonesGroup.GetRandomIdleBone();
		}

		/// <inheritdoc />
		public IBoneController GetTopIdleBone()
		{
			return _bonesGroup.GetTopIdleBone();
		}

		/// <inheritdoc />
		public IPromise ReturnBoneToSpawnRegion(IBoneController bone)
		{
			_gameAudioService.Play(_sfxKeys.BoneDrop);
			// The target is 0.01 units above the return point. Jump strength is the height gap,
			// and the duration is twice the distance. Example: a bone 0.3 above and 0.4 to the
			// side gives strength 0.3 and a duration of 1.0 seconds, followed by a 0.5-second
			// wait.
			Vector3 spawnPosition = _introBonesPileController.GetReturnPositionForBone(bone).position + (Vector3.up * .01f);

			Vector3 difference = bone.Position - spawnPosition;

			return bone.JumpToTarget(spawnPosition, Mathf.Abs(difference.y), difference.magnitude * 2f).Chain(WaitWhileBoneDrops);
		}

		private IPromise WaitWhileBoneDrops()
		{
			return _waitPromiseService.Run(.5f, "soundhound.coroutines");
		}

		/// <inheritdoc />
		public IPromise ConsumeBoneInDogMouth(IBoneController bone)
		{
			// The pile's remaining count is updated before the bone travels the eat path over 0.5
			// seconds.
			_introBonesPileController.UpdateBonesRemainingCount();
			Vector3[] path = _dog.GetEatWayPoints();

			return bone.MoveAlongPath(path, .5f);
		}
	}
}
