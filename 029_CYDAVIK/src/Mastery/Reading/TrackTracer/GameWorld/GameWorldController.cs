/*
 * Builds the tracer game world under a given scene root. Setup stores its inputs, finds the
 * PaintCanvas, and runs seven steps one after another through a promise sequence. A missing home
 * button or camera logs a fatal message and returns a failed promise into that sequence. The
 * loaded uppercase, lowercase and animal prefabs are parented under attach points, and their
 * PointerPainter components are handed to the PaintCanvas. The camera found during setup is later
 * toggled by ShowMainArea and ShowLevelEndArea, and home-button clicks are relayed through
 * HomeButtonClicked.
 */
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.TrackTracer.Gameplay;
using CYDAVIK.Mastery.Reading.TrackTracer.GameWorld.Data;
using CYDAVIK.Mastery.Reading.SoundBlaster.Touches;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameWorld
{
    internal class GameWorldController : IGameWorldController
    {
        [Inject]
        private ILogService _logService;

        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;

        [Inject]
        private IMvcFactory _mvcFactory;

        [Inject]
        private IClickableFactory _clickableFactory;

        [Inject]
        private ICameraVectorResolver _cameraVectorResolver;

        [Inject]
        private IGameAudioService _gameAudioService;

        [Inject]
        private IContainer _container;

        [Inject]
        private IContentLoadingService _contentLoadingService;

        [Inject]
        private ICoroutineService _coroutineService;

        [Inject]
        private IShadowFactory _shadowFactory;

        [Inject]
        private IWaitPromiseService _waitPromiseService;

        private Transform _transform;

        private GameWorldData _data;

        public event ClickableEventHandler HomeButtonClicked;

        public GameWorldData Data { get { return _data; } }
        public BasicGameplaySettings Settings { get; set; }

        public IHelpingHandService HelpingHand { get; set; }
        IScene _scene;
        private IContentSetPayload _contentSet;

        string[] _colorsBlacklist;

        Camera _camera;
        GameObject _levelEndAreaGo;
        IClickableController _homeButton;

        PaintCanvas _paintCanvasRef;



        /// <summary>
        /// A PaintCanvas must already be in the scene, because SetupCameras and the letter and
        /// animal steps dereference _paintCanvasRef. FindObjectOfType gives null when none exists.
        /// </summary>
        public IPromise Setup(Transform transform, GameWorldData data,IScene scene,IContentSetPayload contentSet,string[] colorsBlacklist)
        {
            _transform = transform;
            _data = data;
            _scene = scene;
            _contentSet = contentSet;
            _colorsBlacklist = colorsBlacklist;
            _paintCanvasRef = UnityEngine.Object.FindObjectOfType<PaintCanvas>();

            // Assigning an empty delegate lets OnHomeButtonClicked invoke it without a null check.
            // It also drops any handler subscribed before Setup.
            HomeButtonClicked = delegate {  };



            // SetupCameras must precede the letter steps here because it calls
            // PaintCanvas.Initialize with the camera before the painters are assigned.
            var promises = new Func<IPromise>[] {
                ValidateData,
                SetupCameras,
                SetupHomeButton,
                SetupShadowFactory,
                SetupUppercaseLetter,
                SetupLowercaseLetter,
                SetupAnimal
            };

            return new Promise().Sequence(promises);
        }

        /// <summary>
        /// Looks up the button by the path in the data and wraps it in a default clickable; a
        /// missing child fails the setup.
        /// </summary>
        private IPromise SetupHomeButton()
        {
            GameObject child = TransformUtilities.GetChildGameObject(_transform, _data.HomeButtonPath, true);

            if(child == null)
            {
                return OnSetupException("Home button not found. Exiting.");
            }

            _homeButton = _clickableFactory.CreateDefault(child);

            _homeButton.ButtonClicked += OnHomeButtonClicked;
            return Promise.Resolved();
        }

        /// <summary>
        /// Performs no checks and resolves immediately.
        /// </summary>
        private IPromise ValidateData()
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// The camera is found by path, handed to PaintCanvas.Initialize and kept for the
        /// area-switching methods.
        /// </summary>
        private IPromise SetupCameras()
        {
            Transform camera = TransformUtilities.GetChild(_transform, _data.CameraPath, true);
            if (camera == null)
            {
                return OnSetupException("Camera transform not found. Exiting.");
            }

            _camera = camera.GetComponent<Camera>();
            _paintCanvasRef.Initialize(_camera);

            return Promise.Resolved();
        }

        private IPromise SetupUppercaseLetter()
        {
            return _contentLoadingService.CreateEntity(_scene, "Uppercase_Prefab").Chain(CompleteSetupUppercase);

        }

        /// <summary>
        /// Parenting with worldPositionStays false keeps the prefab's local layout relative to the
        /// left attach point.
        /// </summary>
        private IPromise CompleteSetupUppercase(IEntity entity)
        {
            var attach = _paintCanvasRef.LeftIntroAttach.transform;
            entity.Transform.SetParent(attach, false);
            _paintCanvasRef._uppercasePainter = entity.GameObject.GetComponent<PointerPainter>();
            return Promise.Resolved();
        }

        private IPromise SetupLowercaseLetter()
        {
            return _contentLoadingService.CreateEntity(_scene, "Lowercase_Prefab").Chain(CompleteSetupLowercase);

        }

        /// <summary>
        /// Same as the uppercase step but under the right attach point, filling the canvas's
        /// lowercase painter.
        /// </summary>
        private IPromise CompleteSetupLowercase(IEntity entity)
        {
            var attach = _paintCanvasRef.RightIntroAttach.transform;
            entity.Transform.SetParent(attach, false);
            _paintCanvasRef._lowercasePainter = entity.GameObject.GetComponent<PointerPainter>();
            return Promise.Resolved();
        }

        private IPromise SetupAnimal()
        {
            return _contentLoadingService.CreateEntity(_scene, "Animal_Prefab").Chain(CompleteSetupAnimal);
        }

        /// <summary>
        /// The animal goes under a fixed path beneath the scene root and is deactivated right after
        /// loading, so it stays hidden until other code enables it.
        /// </summary>
        private IPromise CompleteSetupAnimal(IEntity entity)
        {
            var attach = TransformUtilities.GetChild(_transform, "GameContentCanvas/GameWorldPanel/ScaleMove/RightAttach", true);
            entity.Transform.SetParent(attach, false);
            _paintCanvasRef._animalPainter = entity.GameObject.GetComponent<PointerPainter>();
            entity.GameObject.gameObject.SetActive(false);
            return Promise.Resolved();
        }

        public void CancelHelpingHandMovement()
        {
        }


        /// <summary>
        /// The factory is set up with the scene root first, then both shadow prefabs load in
        /// parallel and are joined into one promise with PromiseUtilities.All.
        /// </summary>
        private IPromise SetupShadowFactory()
        {
            _shadowFactory.Setup(_scene.GameObject.transform);

            IPromise roundPromise = _contentLoadingService.CreateEntity(_scene, _data.RoundShadowPrefabKey).Chain(OnRoundShadowCreated);
            IPromise squarePromise = _contentLoadingService.CreateEntity(_scene, _data.ShadowSquarePrefabKey).Chain(OnSquareShadowLoaded);

            return PromiseUtilities.All(new IPromise[] { roundPromise, squarePromise });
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
        /// Logs the message as fatal and fails with an exception carrying the same text.
        /// </summary>
        private IPromise OnSetupException(string exceptionMessage)
        {
            _logService.Fatal(exceptionMessage);
            return Promise.Failed(new Exception(exceptionMessage));
        }

        #region Event Handlers
        /// <summary>
        /// Forwards the clickable's sender and arguments unchanged to HomeButtonClicked
        /// subscribers.
        /// </summary>
        private void OnHomeButtonClicked(object sender, ClickableEventArgs args)
        {
            HomeButtonClicked(sender, args);
        }

        #endregion

        /// <summary>
        /// _levelEndAreaGo is only ever read here and in ShowLevelEndArea, never assigned, so both
        /// methods skip it while it is unset.
        /// </summary>
        public void ShowMainArea()
        {
            // Requires SetupCameras to have completed, since _camera is dereferenced here.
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
    }
}
