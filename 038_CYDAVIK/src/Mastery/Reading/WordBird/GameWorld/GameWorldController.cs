/*
 * Builds the Word Bird game world from GameWorldData by running a fixed chain of setup steps. The
 * chain finds the cameras, loads the shadow prefabs, wires the home button, then loads the bird
 * house, chickadee, score tree and cuckoo prefabs, wrapping each one in an MVC controller. Order
 * matters: the chickadee and cuckoo are parented to transforms exposed by the bird house
 * controller, so the bird house step must finish first. Input events from the child controllers
 * are raised again through this class's own events. Once set up, the class gives callers camera
 * animator switches, score-card scene toggling, and pause and resume forwarded to the bird house.
 */
using System;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBird.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBird.Chickadee;
using CYDAVIK.Mastery.Reading.WordBird.Cuckoo;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld.Data;
using CYDAVIK.Mastery.Reading.WordBird.ScoreTree;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.GameWorld
{
    internal class GameWorldController : IGameWorldController
    {
        [Inject] private ILogService _logService;
        [Inject] private SpruceMVC.Unity.Interfaces.IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private SpruceMVC.Interfaces.IMvcFactory _mvcFactory;
        [Inject] private Ui.Clickables.IClickableFactory _clickableFactory;
        [Inject] private Touches.ICameraVectorResolver _cameraVectorResolver;
        [Inject] private Shared.V1.Audio.IGameAudioService _gameAudioService;
        [Inject] private KrakenIoc.Core.V1.Interfaces.IContainer _container;
        [Inject] private IContentLoadingService _contentLoadingService;
        [Inject] private IGameCoroutineService _coroutineService;
        [Inject] private IShadowFactory _shadowFactory;
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private Activities.IReadingActivityService _activityService;
        [Inject] private ILookAtTargetFactory _lookAtTargetFactory;

        /// <summary>
        /// Root transform passed to Setup. Every child path in GameWorldData is resolved relative
        /// to it.
        /// </summary>
        private Transform _transform;
        private GameWorldData _data;
        private GameSdk.V1.Interfaces.IScene _scene;
        private IBirdHouseController _birdHouse;
        private IScoreTreeController _scoreTree;
        private IChickadeeController _chickadee;
        private ICuckooController _cuckoo;
        /// <summary>
        /// Assigned in SetupCameras. The camera and animator methods below dereference these
        /// without checks, so they must not be called before that step has run.
        /// </summary>
        private Camera _camera;
        private Animator _cameraAnimator;
        private Animator _scoreCameraAnimator;
        
        private GameObject _levelEndAreaGo;
        
        private IClickableController _homeButton;

        public GameWorldData Data => _data;
        public Gameplay.BasicGameplaySettings Settings { get; set; }
        public Gameplay.WordBirdGameplayControllerBase WordBirdGameplayControllerBase { get; set; }
        
        [Inject] private global::CYDAVIK.Mastery.Reading.HelpingHand.Interfaces.IHelpingHandService _helpingHandService;
        public global::CYDAVIK.Mastery.Reading.HelpingHand.Interfaces.IHelpingHandService HelpingHand => _helpingHandService;
        
        public event Ui.Clickables.ClickableEventHandler HomeButtonClicked;
        
        public event Ui.Clickables.ClickableEventHandler DoneButtonClicked;

        public event Ui.Clickables.ClickableEventHandler PendulumClicked;
        
        public event Ui.Draggables.DraggableEventHandler PendulumDragged;
        
        public event Ui.Draggables.DraggableEventHandler SliderDragged;
        
        public event Ui.Clickables.ClickableEventHandler ChickadeeClicked;
        
        public event Ui.Clickables.ClickableEventHandler CuckooClicked;

        public event Ui.Clickables.ClickableEventHandler GroundClicked;

        public event Ui.Clickables.ClickableEventHandler Slot1Clicked;
        
        public event Ui.Clickables.ClickableEventHandler Slot2Clicked;
        
        public event Ui.Clickables.ClickableEventHandler Slot3Clicked;
        
        public IBirdHouseController BirdHouse => _birdHouse;
        public IScoreTreeController ScoreTree => _scoreTree;
        public IChickadeeController Chickadee => _chickadee;
        public ICuckooController Cuckoo => _cuckoo;

        public Camera MainCamera => _camera;

        /// <summary>
        /// Set only in CompleteSetupBirdHouse, where it is given the bird house spawn transform
        /// itself.
        /// </summary>
        public Transform BirdHouseRestLocation { get; private set; }
        public Transform ChickadeeRestLocation { get; private set; }
        public Transform ScoreTreeRestLocation { get; private set; }
        
        public Transform WordTileRestLocation { get; private set; }
            
        public Transform CuckooRestLocation { get; private set; }
        
        /// <summary>
        /// ScoreCardScene and HubRoomLights are assigned in SetupSceneReferences, which is one of
        /// the last setup steps, so both stay null until the setup promise has reached it.
        /// </summary>
        public Transform ScoreCardScene { get; private set; }
        
        /// <summary>
        /// Read-out-loud icon and its animator, looked up once in SetupSceneReferences and then
        /// used by ShowReadOutLoudIcon.
        /// </summary>
        private GameObject _readOutLoudIcon { get; set; }
        private Animator _readOutLoudAnimator{ get; set; }
        
        public Transform HubRoomLights { get; private set; }
        public bool SliderUsedAtLeastOnce { get; set; }
        
        /// <summary>
        /// Stores the root, data and scene, then runs the setup steps in order. The returned
        /// promise resolves when every step has resolved. It fails when a step fails, for example
        /// when the camera or the home button cannot be found.
        /// </summary>
        public IPromise Setup(Transform transform, GameWorldData data, GameSdk.V1.Interfaces.IScene scene,
            GameSdk.V1.Interfaces.IContentSetPayload contentSet)
        {
            _transform = transform;
            _data = data;
            _scene = scene;

            // Assigning a no-op handler to each event discards any subscribers added earlier, so
            // listeners must subscribe after calling Setup. It also means the On* relays never
            // call Invoke on a null delegate.
            HomeButtonClicked = (s, t) => {  };
            DoneButtonClicked = (s, t) => {  };
            PendulumClicked = (s, t) => {  };
            PendulumDragged = (s, t) => {  };
            SliderDragged = (s, t) => {  };
            ChickadeeClicked = (s, t) => {  };
            CuckooClicked = (s, t) => {  };
            GroundClicked = (s, t) => {  };
            
            Slot1Clicked = (s, t) => {  };
            Slot2Clicked = (s, t) => {  };
            Slot3Clicked = (s, t) => {  };


            // Each step starts only after the previous one's promise resolves. SetupChickadee and
            // SetupCuckoo need _birdHouse from SetupBirdHouse, and the camera and home button
            // steps can fail early through OnSetupException.
            return new Promises.V1.Core.Promise().Sequence(new Func<IPromise>[]
            {
                ValidateData,
                SetupCameras,
                SetupShadowFactory,
                SetupHomeButton,
                SetupBirdHouse,
                SetupChickadee,
                SetupScoreTree,
                SetupCuckoo,
                SetupSceneReferences,
                SetupLookAtFactory
            });
        }

        private IPromise SetupLookAtFactory()
        {
            // Last step: gives the look-at factory a model built from the look-at view data in
            // GameWorldData.
            var model = new LookAtTargetModel(_data.LookAtViewData);
            _lookAtTargetFactory.Setup(model);
            return Promises.V1.Core.Promise.Resolved();
        }

        private IPromise SetupHomeButton()
        {
            // A missing home button is fatal. OnSetupException logs the error, reports it and
            // returns a failed promise.
            var buttonGo = TransformUtilities.GetChildGameObject(_transform, _data.HomeButtonPath, true);
            if(buttonGo == null)
            {
                return OnSetupException($"Home button not found. Exiting.");
            }

            // The clickable wrapper's clicks are relayed through OnHomeButtonClicked to
            // HomeButtonClicked.
            _homeButton = _clickableFactory.CreateDefault(buttonGo);
            _homeButton.ButtonClicked += OnHomeButtonClicked;
            return Promises.V1.Core.Promise.Resolved();
        }

        private IPromise SetupBirdHouse()
        {
            // CreateEntity instantiates the prefab by key, and Chain passes the created entity to
            // CompleteSetupBirdHouse once it is ready.
            return _contentLoadingService.CreateEntity(_scene, _data.BirdHouseData.PrefabKey)
                .Chain(CompleteSetupBirdHouse);
        }
        
        private IPromise SetupSceneReferences()
        {
            // Resolves the score-card scene, hub lights and read-out-loud icon by their configured
            // child paths under the root transform.
            ScoreCardScene = TransformUtilities.GetChild(_transform, _data.ScoreCardScenePath, true);
            HubRoomLights = TransformUtilities.GetChild(_transform, _data.HubRoomLightsPath, true);
            _readOutLoudIcon = TransformUtilities.GetChildGameObject(_transform, _data.Readoutloudpath, true);
            
            _readOutLoudAnimator =  _readOutLoudIcon.GetComponent<Animator>();
            return Promises.V1.Core.Promise.Resolved();

        }
        
        public void ShowReadOutLoudIcon(bool toEnable)
        {
            // Only enabling changes activation. Passing false leaves the icon GameObject active
            // and just sets the animator's Active bool to false.
            if (toEnable)
            {
                _readOutLoudIcon.SetActive(true);
            }
            
            _readOutLoudAnimator.SetBool("Active", toEnable);
            
            
        }
        
         public void SetScoreCardSceneActive(bool isActive)
         {
             // The score-card scene and the hub lights/bird house are switched opposite ways. true
             // shows the score card and hides the lights and bird house; false does the reverse.
             ScoreCardScene.gameObject.SetActive(isActive);
             HubRoomLights.gameObject.SetActive(!isActive);
         
             BirdHouse.SetActive(!isActive);
             
             // Leaving the score card also pulls the score camera back out, so the next entry
             // starts from the pulled-out state.
             if (!isActive)
             {
                 SetScoreCameraPushedIn(false);
             }
         }
        
        private IPromise CompleteSetupBirdHouse(GameSdk.V1.Interfaces.IEntity entity)
        {
            var model = new BirdHouseModel(_data.BirdHouseData.BirdHouseViewData);
            var spawnLocation = TransformUtilities.GetChild(_transform, _data.BirdHouseData.SpawnLocation, true);
            // The spawn transform also serves as the bird house's rest location.
            BirdHouseRestLocation = spawnLocation;
            
            // SetParent keeps the world pose, then position and rotation are overwritten. The
            // house ends at the spawn point's world position with identity world rotation,
            // whatever the spawn point's rotation is.
            entity.Transform.SetParent(_scene.GameObject.transform, true);
            entity.Transform.position = spawnLocation.position;
            entity.Transform.rotation = Quaternion.identity;

            var request = _unityMvcRequestFactory.Create()
                .WithRootGameObject(entity.GameObject)
                .WithModel(model);

            // The MVC factory builds the controller around the entity root and the model. Each
            // bird house input event is then routed to a relay that raises this class's matching
            // event, and the controller gets a back-reference to this world.
            _birdHouse = _mvcFactory.Create<IBirdHouseController, IBirdHouseModel, IBirdHouseView>(request);
            
            _birdHouse.DoneButtonClicked += OnDoneButtonClicked;
            _birdHouse.PendulumClicked += OnPendulumClicked;
            _birdHouse.PendulumDragged += OnPendulumDragged;
            _birdHouse.SliderDragged += OnSliderDragged;
            _birdHouse.GroundClicked += OnGroundClicked;
            
            _birdHouse.Slot1Clicked += OnSlot1Clicked;
            _birdHouse.Slot2Clicked += OnSlot2Clicked;
            _birdHouse.Slot3Clicked += OnSlot3Clicked;
            _birdHouse.WorldController = this;
            
            return Promises.V1.Core.Promise.Resolved();

        }

        private IPromise SetupChickadee()
        {
            return _contentLoadingService.CreateEntity(_scene, _data.ChickadeeData.PrefabKey)
                .Chain(CompleteSetupChickadee);
        }
        
        private IPromise CompleteSetupChickadee(GameSdk.V1.Interfaces.IEntity entity)
        {
            // Depends on _birdHouse.ChickeeTransform, so this must run after
            // CompleteSetupBirdHouse.
            var model = new ChickadeeModel(_data.ChickadeeData.ChickadeeViewData);

            // Parenting and then zeroing the local position and rotation puts the chickadee
            // exactly on the bird house transform, inheriting its world rotation.
            entity.Transform.SetParent(_birdHouse.ChickeeTransform, true);
            entity.Transform.localPosition = Vector3.zero;
            entity.Transform.localRotation = Quaternion.identity;

            var request = _unityMvcRequestFactory.Create()
                .WithRootGameObject(entity.GameObject)
                .WithModel(model);

            _chickadee = _mvcFactory.Create<IChickadeeController, IChickadeeModel, IChickadeeView>(request);
            
            _chickadee.ChickadeeClicked += OnChickadeeClicked;
            _chickadee.WorldController = this;
            
            return Promises.V1.Core.Promise.Resolved();
        }

        private IPromise SetupScoreTree()
        {
            return _contentLoadingService.CreateEntity(_scene, _data.ScoreTreeData.PrefabKey)
                .Chain(CompleteSetupScoreTree);
        }

        private IPromise CompleteSetupScoreTree(GameSdk.V1.Interfaces.IEntity entity)
        {
            var model = new ScoreTreeModel(_data.ScoreTreeData.ScoreTreeViewData);
            // Unlike the bird house, the score tree copies both the position and the rotation of
            // its spawn transform.
            var spawnLocation = TransformUtilities.GetChild(_transform, _data.ScoreTreeData.SpawnLocation, true);

            // Looks up ScoreCardScenePath directly because the ScoreCardScene property is not
            // assigned until SetupSceneReferences, which runs later.
            entity.Transform.SetParent(TransformUtilities.GetChild(_transform,_data.ScoreCardScenePath,true), true);
            entity.Transform.position = spawnLocation.position;
            entity.Transform.rotation = spawnLocation.rotation;

            var request = _unityMvcRequestFactory.Create()
                .WithRootGameObject(entity.GameObject)
                .WithModel(model);

            _scoreTree = _mvcFactory.Create<IScoreTreeController, IScoreTreeModel, IScoreTreeView>(request);
            _scoreTree.WorldController = this;
            return Promises.V1.Core.Promise.Resolved();
        }
        
        private IPromise SetupCuckoo()
        {
            return _contentLoadingService.CreateEntity(_scene, _data.CuckooData.PrefabKey)
                .Chain(CompleteSetupCuckoo);
        }
        
        private IPromise CompleteSetupCuckoo(GameSdk.V1.Interfaces.IEntity entity)
        {
            var model = new CuckooModel(_data.CuckooData.CuckooViewData);

            // Same placement as the chickadee: the cuckoo sits at zero local offset under the bird
            // house's CuckooTransform.
            entity.Transform.SetParent(_birdHouse.CuckooTransform, true);
            entity.Transform.localPosition = Vector3.zero;
            entity.Transform.localRotation = Quaternion.identity;

            var request = _unityMvcRequestFactory.Create()
                .WithRootGameObject(entity.GameObject)
                .WithModel(model);

            _cuckoo = _mvcFactory.Create<ICuckooController, ICuckooModel, ICuckooView>(request);
            
            _cuckoo.CuckooClicked += OnCuckooClicked;
            _cuckoo.WorldController = this;
            
            return Promises.V1.Core.Promise.Resolved();
        }

        public void ResetCuckooPosition()
        {
            // Restores the cuckoo to the pose CompleteSetupCuckoo gave it: it is parented back
            // under the bird house's cuckoo transform with zero local position and rotation.
            Cuckoo.MyTransform.SetParent(_birdHouse.CuckooTransform, true);
            Cuckoo.MyTransform.localPosition = Vector3.zero;
            Cuckoo.MyTransform.localRotation = Quaternion.identity;
        }

        private IPromise ValidateData()
        {
            return Promises.V1.Core.Promise.Resolved();
        }

        private IPromise SetupCameras()
        {
            // A missing camera is fatal. The failed promise stops the setup sequence before the
            // remaining steps run.
            var cameraTransform = TransformUtilities.GetChild(_transform, _data.CameraPath, true);
            if (cameraTransform == null)
            {
                return OnSetupException("Camera transform not found. Exiting.");
            }
            _camera = cameraTransform.GetComponent<Camera>();
            // The camera Animator is read from the same GameObject as the Camera component. The
            // score camera Animator below comes from a separate child path.
            _cameraAnimator = _camera.GetComponent<Animator>();
            
            var scoreCameraTransform = TransformUtilities.GetChild(_transform, _data.ScoreCameraPath, true);
            _scoreCameraAnimator = scoreCameraTransform.GetComponent<Animator>();
        
            return Promises.V1.Core.Promise.Resolved();
        }

        public void ShakeCamera()
        {
            // Fires the shake trigger, whose name is configured in GameWorldData.
            _cameraAnimator.SetTrigger(_data.CameraShakeTrigger);
        }
        
        public void CameraIn()
        {
            // CameraIn and CameraOut toggle the same animator bool named by CameraInFlag.
            _cameraAnimator.SetBool(_data.CameraInFlag, true);
        }
        
        public void CameraOut()
        {
            _cameraAnimator.SetBool(_data.CameraInFlag, false);
        }

        public void CameraStartIntro()
        {
            // CameraStartIntro and CameraIntroPullOut only ever set their animator bools to true.
            // No method here sets them back to false.
            _cameraAnimator.SetBool(_data.CameraIntroTrigger, true);
        }

        public void CameraIntroPullOut()
        {
            _cameraAnimator.SetBool(_data.CameraIntroToPullOutTrigger, true);
        }
        
        public void SetScoreCameraPushedIn(bool isPushedIn)
        {
            // Drives the score camera's animator, not the main camera's.
            _scoreCameraAnimator.SetBool(_data.ScoreCameraPushedInFlag, isPushedIn);
        }

        public void CancelHelpingHandMovement()
        {
        }
        
        private IPromise SetupShadowFactory()
        {
            // The shadow factory is given the scene root before either shadow prefab is loaded.
            _shadowFactory.Setup(_scene.GameObject.transform);
            
            // Both prefab loads start at once. All resolves when both loads and their chained
            // handlers have resolved, and the handlers hand each entity's GameObject to the
            // factory.
            var loadRoundShadow = _contentLoadingService.CreateEntity(_scene, _data.RoundShadowPrefabKey)
                .Chain(OnRoundShadowCreated);
            
            var loadSquareShadow = _contentLoadingService.CreateEntity(_scene, _data.ShadowSquarePrefabKey)
                .Chain(OnSquareShadowLoaded);
            
            return new [] {loadRoundShadow, loadSquareShadow}.All();
        }
        
        private IPromise OnRoundShadowCreated(GameSdk.V1.Interfaces.IEntity entity)
        {
            _shadowFactory.SetRoundPrefab(entity.GameObject);
            return Promises.V1.Core.Promise.Resolved();
        }

        private IPromise OnSquareShadowLoaded(GameSdk.V1.Interfaces.IEntity entity)
        {
            _shadowFactory.SetSquarePrefab(entity.GameObject);
            return Promises.V1.Core.Promise.Resolved();
        }

        private IPromise CompleteSetupShadowFactory(GameSdk.V1.Interfaces.IEntity entity)
        {
            _shadowFactory.Setup(_scene.GameObject.transform);
            return Promises.V1.Core.Promise.Resolved();
        }
        
        private IPromise OnSetupException(string exceptionMessage)
        {
            // Logs the message as fatal, reports it to the activity service as critical, and
            // returns a failed promise so the setup sequence fails.
            _logService.Fatal(exceptionMessage);
            _activityService.ReportError(Activities.Payloads.ErrorSeverity.Critical, exceptionMessage);
            return Promises.V1.Core.Promise.Failed(new Exception(exceptionMessage));

        }
        
        
        private void OnHomeButtonClicked(object sender, ClickableEventArgs args)
        {
            // Each relay passes the original sender and args through unchanged. Because Setup
            // installed a no-op handler, Invoke is never called on null.
            HomeButtonClicked.Invoke(sender, args);
        }
        
        private void OnDoneButtonClicked(object sender, ClickableEventArgs args)
        {
            DoneButtonClicked.Invoke(sender, args);
        }
        
        
        
        private void OnPendulumClicked(object sender, ClickableEventArgs args)
        {
            PendulumClicked.Invoke(sender, args);
        }
        
        private void OnPendulumDragged(object sender, DraggableEventArgs args)
        {
            PendulumDragged.Invoke(sender, args);
        }
        
        private void OnSliderDragged(object sender, DraggableEventArgs args)
        {
            SliderDragged.Invoke(sender, args);
        }
        
        private void OnChickadeeClicked(object sender, ClickableEventArgs args)
        {
            ChickadeeClicked.Invoke(sender, args);
        }
        
        private void OnCuckooClicked(object sender, ClickableEventArgs args)
        {
            CuckooClicked.Invoke(sender, args);
        }

        private void OnGroundClicked(object sender, ClickableEventArgs args)
        {
            GroundClicked.Invoke(sender, args);
        }
        
        private void OnSlot1Clicked(object sender, ClickableEventArgs args)
        {
            Slot1Clicked.Invoke(sender, args);
        }
        
        private void OnSlot2Clicked(object sender, ClickableEventArgs args)
        {
            Slot2Clicked.Invoke(sender, args);
        }
        
        private void OnSlot3Clicked(object sender, ClickableEventArgs args)
        {
            Slot3Clicked.Invoke(sender, args);
        }

        /// <summary>
        /// Switches between the main camera and the level end area. _levelEndAreaGo is never
        /// assigned, so it is skipped while unset.
        /// </summary>
        public void ShowMainArea()
        {
            _camera.enabled = true;
            if (_levelEndAreaGo != null)
                _levelEndAreaGo.SetActive(false);
        }
        
        public void ShowLevelEndArea()
        {
            // The main camera is disabled while the level-end area is shown, and ShowMainArea
            // turns it back on.
            _camera.enabled = false;
            if (_levelEndAreaGo != null)
                _levelEndAreaGo.SetActive(true);
        }
        
        public void Pause()
        {
            // Pause and Resume act only on the bird house controller, and both require _birdHouse
            // from setup.
            _birdHouse.Pause();
        }
        
        public void Resume()
        {
            _birdHouse.Resume();
        }
        
    }
}
