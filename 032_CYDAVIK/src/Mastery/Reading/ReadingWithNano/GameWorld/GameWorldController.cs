/*
 * Builds and drives a reading game's intro scene. Setup stores its inputs and then takes one of
 * two promise-based paths, chosen by IsGameVersion2. The first path runs a fixed sequence: find
 * the camera, create the shadow prefabs, place the blurt and robot entities, look up projector
 * components and hook the home button. The second path creates the shadow prefabs and looks up the
 * same components. It then loads an intro prefab, setup data, two vehicle prefabs and eight
 * materials from asset bundles, and spawns nine car-and-tile pairs. PlayIntro and PlayOutro later
 * animate what Setup built, so they rely on the fields that Setup filled.
 */
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld.Data;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Touches;
using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld
{
    internal class GameWorldController : IGameWorldController
    {
        /// <summary>
        /// Rotating material pools for the two vehicle prefabs. LoadVehicleMaterials fills each
        /// with four entries, and CreateVehicles takes the first entry for each new car and moves
        /// it to the end, so the colours cycle.
        /// </summary>
        private List<Material> _vehicle1Mats = new List<Material>();
        private List<Material> _vehicle2Mats = new List<Material>();
        /// <summary>
        /// Parallel lists filled together in CreateVehicles. Index i holds a car animator and the
        /// animator of the tile spawned with it, so loops bounded by _cars.Count also index _tiles.
        /// </summary>
        private List<Animator> _cars = new List<Animator>();
        private List<Animator> _tiles = new List<Animator>();
        
        /// <summary>
        /// Selects the V2 intro variant. SetupV2 overwrites it from the gameplay settings; it feeds
        /// every "Version" animator parameter and picks the intro sound.
        /// </summary>
        private int _introIndex = 1;
        
        #region Injections

        [Inject] private ILogService _logService;
        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;
        [Inject] private IClickableFactory _clickableFactory;
        [Inject] private ICameraVectorResolver _cameraVectorResolver;
        [Inject] private IGameAudioService _gameAudioService;
        [Inject] private IContainer _container;
        [Inject] private IContentLoadingService _contentLoadingService;
        [Inject] private ICoroutineService _coroutineService;
        [Inject] private IShadowFactory _shadowFactory;
        [Inject] private IJsonService _jsonService;
        [Inject] private IAnimatedTextureFactory _textureFactory;
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IReadingActivityService _activityService;
        [Inject] private IAnimatedTextureFactory _animatedTextureFactory;

        [Inject] protected ITileFactory _tileFactory;

        [Inject] protected IInjector _injector;

        #endregion
        
        #region Instance

        private Transform _transform;
        private Camera _camera;
        
        #endregion
        
        #region Data
        
        private GameWorldData _data;
        private IScene _scene;
        private IContentSetPayload _contentSet;
        private string[] _colorsBlacklist;
        private IGameplaySettings Settings;
        
        public GameWorldData Data => _data;

        public IHelpingHandService HelpingHand { get; set; }

        public Gameplay.DragAndDrop SliderController { get; set; }

        public PlayButton PlayButton { get; set; }

        public NextButton NextButton { get; set; }

        public YesButton YesButton {get; set; } 

        public NoButton NoButton { get; set; }

        public PictureButton PictureButton { get; set; }

        #endregion
        
        #region IGameWorldController

        public event ClickableEventHandler HomeButtonClicked;

        /// <summary>
        /// Stores the inputs for later steps, then picks a path by IsGameVersion2. The returned
        /// promise settles when the chosen path's last step settles, and PlayIntro reads
        /// ProjectorController, _cars and the robot animator that are set along the way.
        /// </summary>
        public IPromise Setup(Transform transform, GameWorldData data, IScene scene, IContentSetPayload contentSet,
            string[]                         colorsBlacklist,
            IGameplaySettings                gameplaySettings)
        {
            _transform      = transform;
            _data           = data;
            _scene          = scene;
            _contentSet     = contentSet;
            _colorsBlacklist = colorsBlacklist;
            Settings        = gameplaySettings;
            
            if (gameplaySettings.IsGameVersion2)
            {
                // References are looked up before SetupV2 because LoadIntroPrefab parents the
                // intro under ProjectorController.IntroAnimator.
                return SetupShadowFactory()
                .Chain(SetupReferences)
                .Chain(SetupV2);
            }
            return SetupV1();
        }
        
        private IPromise SetupV1()
        {
            // Assigning a no-op handler replaces any earlier subscribers. It also gives
            // OnHomeButtonClicked a target to invoke when nothing else has subscribed.
            HomeButtonClicked = (x,y) =>
            {
            };
			
            // Sequence runs these steps one after another, each after the previous promise
            // resolves. Cameras and shadow prefabs come first and the home button comes last.
            return new Promise().Sequence(
                ValidateData,
                SetupCameras,
                SetupShadowFactory,
                SetupBlurts,
                SetupRobot,
                SetupReferences,
                SetupHomeButton
            );
        }

        public IEnumerator<float> PlayIntro()
        {
            
            // Font size is applied to every projector text controller on both paths before the
            // intro coroutine starts.
            foreach (TextController t in ProjectorController.TextControllers)
            {
                t.SizeFont(Settings.FontSize);
            }
            // The chosen intro runs as its own coroutine and this one yields until it finishes, so
            // a caller awaiting PlayIntro waits for the whole intro.
            if(Settings.IsGameVersion2)
                yield return _coroutineService.WaitUntilDone(_coroutineService.RunCoroutine(PlayIntroV2()));
            else
                yield return _coroutineService.WaitUntilDone(_coroutineService.RunCoroutine(ProjectorController.PlayIntroV1()));
        }

        public IEnumerator<float> PlayOutro()
        {
            if (Settings.IsGameVersion2)
                yield return _coroutineService.WaitUntilDone(_coroutineService.RunCoroutine(PlayOutroV2()));
            else
                yield return _coroutineService.WaitUntilDone(_coroutineService.RunCoroutine(ProjectorController.PlayProjectorOutro()));
        }

        /// <summary>
        /// Looks up scene components by fixed hierarchy paths under the root transform and resolves
        /// synchronously. Renaming or moving one of these nodes in the scene breaks the matching
        /// lookup.
        /// </summary>
        private IPromise SetupReferences()
        {
            SliderController = _transform.GetChildGameObject("HubRoom/Intro/Intro_Projector/Proj_Base_grp/Proj_Ctrl_Base/Proj_Ctrl_Base_ROT/Proj_Ctrl_Slider/GlobalSlider_Prefab/Slider_grp", true).GetComponentInChildren<Gameplay.DragAndDrop>();
            
            ProjectorController = _transform.GetChildGameObject("Camera_RT", true).GetComponentInChildren<ProjectorController>();

            PlayButton = _transform.GetChildGameObject("HubRoom/Intro/Intro_Projector/Proj_Base_grp/Proj_Ctrl_Base/Proj_Ctrl_Base_ROT/Proj_Ctrl_Button_Left/Left_Button_Collider", true).GetComponentInChildren<PlayButton>();

            NextButton = _transform.GetChildGameObject("HubRoom/Intro/Intro_Projector/Proj_Base_grp/Proj_Ctrl_Base/Proj_Ctrl_Base_ROT/Proj_Ctrl_Button_Right/Right_Button_Collider", true).GetComponentInChildren<NextButton>();

            YesButton = _transform.GetChildGameObject("UICanvas/EndGameDialogue/Group/ButtonYes", true).GetComponentInChildren<YesButton>();
            
            NoButton =  _transform.GetChildGameObject("UICanvas/EndGameDialogue/Group", true).GetComponentInChildren<NoButton>();

            PictureButton = _transform.GetChildGameObject("HubRoom/Intro/Intro_Screen", true).GetComponentInChildren<PictureButton>();

            OutroAnimators = _transform.GetChild("HubRoom/Intro/Intro_Dummy", true).GetComponentsInChildren<Animator>();
            
            // Every TileShadow under the intro node receives the same shadow factory, JSON service
            // and animated texture factory.
            TileShadow[] _shadows = _transform.GetChildGameObject("HubRoom/Intro", true).GetComponentsInChildren<TileShadow>();
            
            foreach (TileShadow shadow in _shadows)
            {
                shadow.SetupServices(_shadowFactory, _jsonService, _textureFactory);
            }
            
            EndGameDialogueAnim = _transform.GetChildGameObject("UICanvas", true).GetComponentInChildren<Animator>();
            IntroAnimator = _transform.GetChildGameObject("HubRoom", true).GetComponentInChildren<Animator>();
            
            // Injection runs after all lookups, so ProjectorController has its dependencies before
            // SetupV2 or PlayIntro use it.
            _injector.Inject(ProjectorController);
            return Promise.Resolved();
        }

        public Animator EndGameDialogueAnim { get; set; }

        public Animator[] OutroAnimators { get; set; }

        public ProjectorController ProjectorController { get; set; }

        public Animator IntroAnimator { get; set; }
        #endregion
        
        #region Setups
        private IPromise SetupHomeButton()
        {
            // The path comes from the game world data. When nothing is found there, setup ends
            // with a logged fatal error and a failed promise.
            var buttonGo = _transform.GetChildGameObject(_data.HomeButtonPath, true);
            
            if (buttonGo == null)
            {
                return OnSetupException("Home button not found. Exiting.");
            }
            
            _homeButton = _clickableFactory.CreateDefault(buttonGo);
            // Clicks are forwarded through OnHomeButtonClicked to the public HomeButtonClicked
            // event.
            _homeButton.ButtonClicked += OnHomeButtonClicked;
            
            return Promise.Resolved();
        }
        
        private IPromise SetupBlurts()
        {
            // The blurt entity is created from content by key and placed by CompleteSetupBlurts
            // once creation resolves.
            return _contentLoadingService.CreateEntity(_scene, "Blurt_Prefab")
                .Chain(CompleteSetupBlurts);
        }
        
        private IPromise CompleteSetupBlurts(IEntity entity)
        {
            var shared = _transform.GetChild("HubRoom/Intro/Intro_Dummy", true);
            // Reparenting with true keeps the world position, so the next line snaps the entity
            // onto the Intro_Dummy node's world position.
            entity.Transform.SetParent(shared, true);
            entity.Transform.position = shared.position;
            return Promise.Resolved();
        }
        
        private IPromise SetupRobot()
        {
            // Same placement as the blurts: once created, the robot entity becomes a child of
            // Intro_Dummy and sits at its position.
            return _contentLoadingService.CreateEntity(_scene, "Robot_Prefab")
                .Chain(CompleteSetupRobot);
        }
        private IPromise CompleteSetupRobot(IEntity entity)
        {
            var shared = _transform.GetChild("HubRoom/Intro/Intro_Dummy", true);
            entity.Transform.SetParent(shared, true);
            entity.Transform.position = shared.position;
            return Promise.Resolved();
        }
        
        private IPromise ValidateData()
        {
            return Promise.Resolved();
        }
        
        private IPromise SetupCameras()
        {
            // A missing camera node ends setup through OnSetupException before the later steps
            // run. The camera found here is the one that ShowMainArea and ShowLevelEndArea toggle.
            var cameraTransform = _transform.GetChild(_data.CameraPath, true);
            
            if (cameraTransform == null)
            {
                return OnSetupException("Camera transform not found. Exiting.");
            }
            
            _camera = cameraTransform.GetComponent<Camera>();
            
            return Promise.Resolved();
        }

        public void CancelHelpingHandMovement()
        {
        }
        #endregion
        
        /// <summary>
        /// Points the shadow factory at the scene root, then creates the round and square shadow
        /// prefabs in parallel. The combined promise resolves once both prefabs have been handed to
        /// the factory.
        /// </summary>
        private IPromise SetupShadowFactory()
        {
            _shadowFactory.Setup(_scene.GameObject.transform);
            
            var roundShadowPromise = _contentLoadingService.CreateEntity(_scene, _data.RoundShadowPrefabKey)
                .Chain(OnRoundShadowCreated);
            
            var squareShadowPromise = _contentLoadingService.CreateEntity(_scene, _data.ShadowSquarePrefabKey)
                .Chain(OnSquareShadowLoaded);

            return PromiseUtilities.All(roundShadowPromise, squareShadowPromise);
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

        /// <summary>
        /// Logs the message as fatal, reports it to the activity service at fatal severity and
        /// returns a failed promise carrying the same text, so the step that returns it fails.
        /// </summary>
        private IPromise OnSetupException(string exceptionMessage)
        {
            _logService.Fatal(exceptionMessage);
            
            _activityService.ReportError(ErrorSeverity.Fatal,
                exceptionMessage);

            return Promise.Failed(new System.Exception(exceptionMessage));
        }

        /// <summary>
        /// Builds the V2 intro in order: intro prefab, then setup data and vehicle prefabs, then
        /// materials and spawned vehicles, then shadow prefabs, then final positions, animator
        /// parameters and the robot. Later steps read fields set by earlier ones, such as
        /// _introPrefab and _tileSetupInfo, so the order matters.
        /// </summary>
        private IPromise SetupV2()
        {
            _introIndex = Settings.IntroIndex;
            // IntroIndex 0 loads "Intro_1"; any other value, such as 1 or 2, loads "Intro_2".
            _introPrefabName = _introIndex == 0 ? "Intro_1" : "Intro_2"; 
            IContentItemPayload item =
                new RuntimeContentItemPayload(_introPrefabName, _introPrefabName, "RWN-V2_SharedAssets",
                    "AssetBundle");
            
            return _contentLoadingService.LoadContentItem<GameObject>(item)
                .Chain(LoadIntroPrefab)
                .Chain(LoadVehicles)
                .Chain(LoadVehicleMaterials)
                .Chain(SetupShadowFactory)
                .Chain(() =>
                {
                    // These offsets place the room and the intro prefab relative to their parents.
                    // The camera coordinator is then moved under the intro prefab at its origin,
                    // so it follows that prefab's transform.
                    ProjectorController.Room.localPosition = new Vector3(0,-0.1f,-1.184f);
                    _introPrefab.transform.localPosition = new Vector3(0, 0, -0.06f);
                    ProjectorController.CameraCoordinator.transform.SetParent(_introPrefab.transform);
                    ProjectorController.CameraCoordinator.transform.localPosition = Vector3.zero;

                   
                    
                    // Each car and its paired tile get the same Version and a Blend equal to their
                    // index. With nine pairs, Blend runs from 0 to 8, giving each pair a distinct
                    // value.
                    for (int i = 0; i < _cars.Count; i++)
                    {
                        _cars[i].SetFloat("Version", _introIndex);
                        _cars[i].SetFloat("Blend", i);
                        _tiles[i].SetFloat("Version", _introIndex);
                        _tiles[i].SetFloat("Blend", i);
                    }
                    
                    ProjectorController.CameraCoordinator.GetComponentInChildren<Animator>().SetFloat("Version", _introIndex);
                    // The robot is created last because CompleteSetupRobotV2 parents it under the
                    // intro prefab, which must already exist.
                    return _contentLoadingService.CreateEntity(_scene, "Robot_Prefab")
                        .Chain(CompleteSetupRobotV2);
                });
        }
        
        /// <summary>
        /// Triggers the intro on every car and tile, the projector animators, the camera rig and
        /// the robot, and plays one sound. It then waits a fixed 8.3 seconds; the coroutine ends on
        /// that timer, not on any animator state.
        /// </summary>
        private IEnumerator<float> PlayIntroV2()
        {
            
            for (int i = 0; i < _cars.Count; i++)
            {
                _cars[i].SetTrigger("Intro");
                _tiles[i].SetTrigger("Intro");
            }
            ProjectorController.ScreenAnimator_V2.SetFloat("Version", _introIndex);
            ProjectorController.ProjectorAnimator_V2.SetFloat("Version", _introIndex);
            // Index 1 and index 2 each have their own clip; every other value, including 0, plays
            // the third.
            if (_introIndex == 1)
            {
                _gameAudioService.Play("DROLA_Intro_vA_29B_SFX");
            }
            else if (_introIndex == 2)
            {
                _gameAudioService.Play("DROLA_Intro_vB_12_SFX");
            }
            else
            {
                _gameAudioService.Play("DROLA_Intro_vC_08B_SFX");
            }
            ProjectorController.CameraCoordinator.GetComponentInChildren<Animator>().SetTrigger("IntroPlay");
            _robotAnim.SetTrigger("Intro");
            yield return _coroutineService.WaitForSeconds(8.3f);
        }
        
        private IPromise CompleteSetupRobotV2(IEntity entity)
        {
            // SetParent keeps the world position, so the local position is reset afterwards to put
            // the robot at the intro prefab's origin.
            entity.Transform.SetParent(_introPrefab.transform);
            entity.Transform.localPosition = Vector3.zero;
            _robotAnim = entity.GameObject.GetComponentInChildren<Animator>();
            _robotAnim.SetFloat("Version", _introIndex);
            // The robot needs a TileShadow on the same object as its animator, because
            // GetComponent looks only there and not in children.
            _robotAnim.transform.GetComponent<TileShadow>().SetupServices(_shadowFactory,_jsonService,_textureFactory);
            return Promise.Resolved();
        }

        private string _introPrefabName;
        
        /// <summary>
        /// Clones the loaded asset into the scene under the projector's intro animator at its local
        /// origin. The clone, not the loaded asset, is kept in _introPrefab for the later steps.
        /// </summary>
        private IPromise LoadIntroPrefab(GameObject introPrefab)
        {
            _introPrefab = Object.Instantiate(introPrefab);
            _introPrefab.transform.SetParent(ProjectorController.IntroAnimator.transform);
            _introPrefab.transform.localPosition = Vector3.zero;
            return Promise.Resolved();
        }

        /// <summary>
        /// Starts four loads in parallel: tile setup data, shadow setup data and the two vehicle
        /// prefabs. The prefabs come from the bundle named for the vehicle set; for example, index
        /// 3 gives "VehicleSet_3". The result resolves once all four loads and their follow-up
        /// steps resolve.
        /// </summary>
        private IPromise LoadVehicles()
        {
            IContentItemPayload tileDataItem =
                new RuntimeContentItemPayload("RWN_TilesSetupInfo", "RWN_TilesSetupInfo", "RWN-V2_SharedAssets", "AssetBundle");
            
            IContentItemPayload shadowDataItem =
                new RuntimeContentItemPayload("RWN_ShadowSetupInfo", "RWN_ShadowSetupInfo", "RWN-V2_SharedAssets", "AssetBundle");
            
            IContentItemPayload vehicleItem =
                new RuntimeContentItemPayload("Vehicle_Prefab_1", "Vehicle_Prefab_1", "VehicleSet_" + Settings.VehicleSetIndex, "AssetBundle");
            
            IContentItemPayload vehicleItem2 =
                new RuntimeContentItemPayload("Vehicle_Prefab_2", "Vehicle_Prefab_2", "VehicleSet_" + Settings.VehicleSetIndex, "AssetBundle");

            var promises = new List<IPromise>();

            promises.Add(_contentLoadingService.LoadContentItem<CharacterSetupInfo>(tileDataItem)
                .Chain(CreateTiles));

            promises.Add(_contentLoadingService.LoadContentItem<ShadowSetupInfo>(shadowDataItem)
                .Chain(SetupShadowModel));
            
            promises.Add(_contentLoadingService.LoadContentItem<GameObject>(vehicleItem)
                .Chain(SetVehiclePrefab1));
            
            promises.Add(_contentLoadingService.LoadContentItem<GameObject>(vehicleItem2)
                .Chain(SetVehiclePrefab2));

            return PromiseUtilities.All(promises);
        }
        
        /// <summary>
        /// Sets up the shadow factory for the intro prefab with the loaded data. This runs before
        /// SetupV2 calls SetupShadowFactory to hand over the shadow prefabs.
        /// </summary>
        private IPromise SetupShadowModel(ShadowSetupInfo shadowSetupInfo)
        {
            _shadowFactory.Setup(_introPrefab.transform, shadowSetupInfo);
            return Promise.Resolved();
        }

        /// <summary>
        /// Loads four materials for each vehicle prefab from the vehicle set bundle. The callbacks
        /// append to the pools in the order they run, and CreateVehicles starts only after all
        /// eight have resolved.
        /// </summary>
        private IPromise LoadVehicleMaterials()
        {
            string path = "VehicleSet_" + Settings.VehicleSetIndex;
            
            var promises = new List<IPromise>();

            promises.Add( _contentLoadingService.LoadContentItem<Material>(new RuntimeContentItemPayload("Vehicle1_Mat_1", "Vehicle1_Mat_1", path, "AssetBundle")).Then(SetVehicleMaterial1));
            promises.Add( _contentLoadingService.LoadContentItem<Material>(new RuntimeContentItemPayload("Vehicle1_Mat_2", "Vehicle1_Mat_2", path, "AssetBundle")).Then(SetVehicleMaterial1));
            promises.Add( _contentLoadingService.LoadContentItem<Material>(new RuntimeContentItemPayload("Vehicle1_Mat_3", "Vehicle1_Mat_3", path, "AssetBundle")).Then(SetVehicleMaterial1));
            promises.Add( _contentLoadingService.LoadContentItem<Material>(new RuntimeContentItemPayload("Vehicle1_Mat_4", "Vehicle1_Mat_4", path, "AssetBundle")).Then(SetVehicleMaterial1));
            
            promises.Add( _contentLoadingService.LoadContentItem<Material>(new RuntimeContentItemPayload("Vehicle2_Mat_1", "Vehicle2_Mat_1", path, "AssetBundle")).Then(SetVehicleMaterial2));
            promises.Add( _contentLoadingService.LoadContentItem<Material>(new RuntimeContentItemPayload("Vehicle2_Mat_2", "Vehicle2_Mat_2", path, "AssetBundle")).Then(SetVehicleMaterial2));
            promises.Add( _contentLoadingService.LoadContentItem<Material>(new RuntimeContentItemPayload("Vehicle2_Mat_3", "Vehicle2_Mat_3", path, "AssetBundle")).Then(SetVehicleMaterial2));
            promises.Add( _contentLoadingService.LoadContentItem<Material>(new RuntimeContentItemPayload("Vehicle2_Mat_4", "Vehicle2_Mat_4", path, "AssetBundle")).Then(SetVehicleMaterial2));
            
            return PromiseUtilities.All(promises).Chain(CreateVehicles);
        }

        /// <summary>
        /// Keeps the loaded tile data for AssignTileColor and CreateVehicles, fills its injected
        /// dependencies and initialises it. Only then is it passed to the tile factory.
        /// </summary>
        private IPromise CreateTiles(CharacterSetupInfo tileSetupInfo)
        {
           _tileSetupInfo = tileSetupInfo;
           
            _injector.Inject(_tileSetupInfo);

            // Init setup data
            _tileSetupInfo.Init();

            _tileFactory.Setup(_tileSetupInfo);
            
            return Promise.Resolved();
        }
        
        private CharacterSetupInfo _tileSetupInfo;

        
        private IPromise SetVehicleMaterial1(Material newMat)
        {
            _vehicle1Mats.Add(newMat);
            return Promise.Resolved();
        }
        private IPromise SetVehicleMaterial2(Material newMat)
        {
            _vehicle2Mats.Add(newMat);
            return Promise.Resolved();
        }
        
        private string _tileMeshPath;
        
        private IPromise SetVehiclePrefab1(GameObject vehicle)
        {
            _vehiclePrefab1 = vehicle; 
            return Promise.Resolved();
        }
        
        private IPromise SetVehiclePrefab2(GameObject vehicle)
        {
            _vehiclePrefab2 = vehicle;
            return Promise.Resolved();
        }

        /// <summary>
        /// Needs CreateTiles to have set _tileSetupInfo and CreateVehicles to have set
        /// _tileMeshPath. rColor indexes the materials map entries and defaults to the first entry.
        /// </summary>
        public void AssignTileColor(GameObject newTile, int rColor = 0)
        {
            // Renderer.materials returns a copy of the array, so the edited array is assigned back
            // below for the change to take effect.
            var mats = newTile.transform.GetChildGameObject(_tileMeshPath, true)
                .GetComponentInChildren<Renderer>().materials;

            // The first two slots get the same colour material, so the mesh needs at least two
            // material slots and rColor must be a valid entry index.
            mats[0] = _tileSetupInfo.MaterialsMap.Entries[rColor].Value;
            mats[1] = _tileSetupInfo.MaterialsMap.Entries[rColor].Value;
            
            newTile.transform.GetChildGameObject(_tileMeshPath, true)
                .GetComponentInChildren<Renderer>().materials = mats;
        }


        private GameObject _introPrefab;
        
        private GameObject _vehiclePrefab1;
        private GameObject _vehiclePrefab2;

        Animator _robotAnim;

        /// <summary>
        /// Spawns nine vehicles, alternating between the two prefabs and starting with the first.
        /// Iterations 0, 2, 4, 6 and 8 use prefab 1 (five cars), and 1, 3, 5 and 7 use prefab 2
        /// (four cars). Each car gets an enabled shadow plus a small tile with a random colour and
        /// an animated texture, and the car and its tile are added to _cars and _tiles at the same
        /// index.
        /// </summary>
        private IPromise CreateVehicles()
        {
            // The mesh path is cached here because AssignTileColor reads it for every tile below.
            _tileMeshPath = _tileSetupInfo.GetSetupData<TileSetupData>().SkinnedMeshParentPath;

            bool showCar = true;
            
            for (int i = 0; i < 9; i++)
            {
                if (showCar)
                {
                    showCar = !showCar;
                    GameObject vehicle = Object.Instantiate(_vehiclePrefab1);
                    vehicle.transform.SetParent(_introPrefab.transform);
                    vehicle.transform.localPosition = Vector3.zero;
                    Animator childAnimator = vehicle.GetComponentInChildren<Animator>();
                    _shadowFactory.Create(childAnimator.gameObject,"Car", true).IsEnabled = true;
                    
                    var newTile = _tileFactory.Create(Vector3.zero, Tile.Size.Small);

                 
                    // Integer Random.Range excludes the upper bound, so colours 0 to 7 are picked.
                    AssignTileColor(newTile, Random.Range(0, 8));
                    
                    
                    _animatedTextureFactory.Create(newTile, _tileSetupInfo.GetSetupData<TileSetupData>().AnimatedTextureSetupData).Run();

                    newTile.transform.SetParent(_introPrefab.transform);
                    newTile.transform.localPosition = Vector3.zero;
                    
                    Renderer[] childRenderers = vehicle.GetComponentsInChildren<Renderer>();
                    foreach (Renderer childRenderer in childRenderers)
                    {
                        childRenderer.material = _vehicle1Mats[0];
                    }
                    
                    // With four materials A, B, C and D, the five prefab-1 cars receive A, B, C, D
                    // and A, and the list ends as B, C, D, A.
                    _vehicle1Mats.Add(_vehicle1Mats[0]);
                    _vehicle1Mats.RemoveAt(0);
                    
                    _cars.Add(childAnimator);
                    _tiles.Add(newTile.GetComponentInChildren<Animator>());
                }
                else
                {
                    showCar = !showCar;
                    GameObject vehicle = Object.Instantiate(_vehiclePrefab2);
                    vehicle.transform.SetParent(_introPrefab.transform);
                    vehicle.transform.localPosition = Vector3.zero;
                    Animator childAnimator = vehicle.GetComponentInChildren<Animator>();
                    _shadowFactory.Create(childAnimator.gameObject,"Car", true).IsEnabled = true;
                    
                    var newTile = _tileFactory.Create(Vector3.zero, Tile.Size.Small);
                    
                    AssignTileColor(newTile, Random.Range(0, 8));
                    
                    _animatedTextureFactory.Create(newTile, _tileSetupInfo.GetSetupData<TileSetupData>().AnimatedTextureSetupData).Run();

                    newTile.transform.SetParent(_introPrefab.transform);
                    newTile.transform.localPosition = Vector3.zero;
                    
                    Renderer[] childRenderers = vehicle.GetComponentsInChildren<Renderer>();
                    foreach (Renderer childRenderer in childRenderers)
                    {
                        childRenderer.material = _vehicle2Mats[0];
                    }
                    
                    // Prefab 2 gets four cars from four materials, so they receive A, B, C and D,
                    // and the list returns to its starting order.
                    _vehicle2Mats.Add(_vehicle2Mats[0]);
                    _vehicle2Mats.RemoveAt(0);
                    _cars.Add(childAnimator);
                    _tiles.Add(newTile.GetComponentInChildren<Animator>());
                }
            }

            return Promise.Resolved();
        }
        
        /// <summary>
        /// Plays the outro sound, shows confetti and triggers Outro on each tile (not the cars),
        /// the camera rig and the robot, then waits a fixed 4.27 seconds. The loop is bounded by
        /// _cars.Count, which equals the length of _tiles.
        /// </summary>
        public IEnumerator<float> PlayOutroV2()
        {
            _gameAudioService.Play("DROLA_Outro_vA_52_SFX");
            ProjectorController.Confetti.SetActive(true);
            for (int i = 0; i < _cars.Count; i++)
            {
                _tiles[i].SetTrigger("Outro");
            }
            ProjectorController.CameraCoordinator.GetComponentInChildren<Animator>().SetTrigger("OutroPlay");
            _robotAnim.SetTrigger("Outro");
            yield return _coroutineService.WaitForSeconds(4.27f);
        }

        private GameObject _levelEndAreaGo;

        #region View Controllers

        /// <summary>
        /// Raises the public event with the clickable's sender and args unchanged.
        /// </summary>
        private void OnHomeButtonClicked(object sender, ClickableEventArgs args)
        {
            HomeButtonClicked(sender,args);
        }

        #endregion
        
        /// <summary>
        /// Enables the camera found in SetupCameras and hides the level end object when one is set;
        /// ShowLevelEndArea does the reverse.
        /// </summary>
        public void ShowMainArea()
        {
            _camera.enabled = true;
            if (_levelEndAreaGo != null)
                _levelEndAreaGo.SetActive(false);
        }

        public void ShowLevelEndArea()
        {
            _camera.enabled = false;
            if (_levelEndAreaGo != null)
                _levelEndAreaGo.SetActive(true);
        }

        private IClickableController _homeButton;
    }
}
