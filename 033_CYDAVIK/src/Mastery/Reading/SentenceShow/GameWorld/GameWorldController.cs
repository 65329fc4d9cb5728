/*
 * Finds the game world's scene objects, makes its buttons clickable, and then drives their stage
 * animations and the voice-over prompts around submitting an answer. Setup runs its steps one
 * after another through a promise sequence. Each button step looks up a child object by path,
 * wraps it in a clickable, and forwards its clicks to a public event. A missing object makes its
 * step return a failed promise after logging and reporting a critical error. After setup, gameplay
 * code must assign PracticeGameplayController before calling the toggle and tile-blocking methods.
 * OnCancelVO is shared by ActivateSubmitButton, InterruptVO and the slider's drag callback, so
 * that any of them can cut off the prompt that is playing.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld.Data;
using CYDAVIK.Mastery.Reading.SentenceShow.Gameplay;
using CYDAVIK.Mastery.Reading.SentenceShow.Touches;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.SentenceShow.WordTile;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.GameWorld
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
        
        [Inject]
        protected IGameCoroutineService CoroutineService;
        
        [Inject]
        private IJsonService _jsonService;
        
        [Inject]
        private IAnimatedTextureFactory _textureFactory;

        [Inject]
        private IReadingActivityService _activityService;

        public Camera MainCamera
        {
            get { return _camera; }
        }

        public event ClickableEventHandler HomeButtonClicked;
        public event ClickableEventHandler EarButtonClicked;
        public event ClickableEventHandler SubmitButtonClicked;
        public event ClickableEventHandler CurtainButtonClicked;
        public event ClickableEventHandler FloorButtonClicked;
        public event ClickableEventHandler TrayButtonClicked;
        /// <summary>
        /// Set only by ToggleEarButton. ActivateSubmitButton plays its slider prompt only while
        /// this is true.
        /// </summary>
        public bool EarButtonEnabled { get; set; }
        public bool SubmitButtonEnabled { get; set; }
        /// <summary>
        /// Set to true as soon as ActivateSubmitButton starts, so ToggleSubmitButton starts that
        /// coroutine only once until some other code resets this flag.
        /// </summary>
        public bool TrayHasBeenFilled { get; set; }
        public Transform EarButtonTransform { get; set; }
        public Transform SubmitButtonTransform { get; set; }
        public Transform CurtainButtonTransform { get; set; }
        public Vector3 CurtainButtonPosition { get; set; }
        public BoxCollider PictureButtonCollider { get; set; }
        /// <summary>
        /// When true, ToggleSubmitButton skips the read-out-loud icon, and ActivateSubmitButton
        /// skips both the slider attract and the spoken prompt.
        /// </summary>
        public bool ForceCorrectAnswer { get; set; }
        /// <summary>
        /// Makes the stand swivel animation and its sound play only the first time the submit
        /// button is enabled.
        /// </summary>
        public bool SwiveledSubmitStand { get; set; }
        
        public SentenceShowSlider SliderScript { get; set; }
        
        public GameWorldData Data
        {
            get { return _data; }
        }
        public BasicGameplaySettings Settings { get; set; }
        public PracticeGameplayController PracticeGameplayController { get; set; }
        public IHelpingHandService HelpingHand { get; set; }
        public Animator StageAnimator { get; set; }
        public AudienceTile[] AudienceTiles { get; set; }

        private Transform _transform;
        private GameWorldData _data;
        private IScene _scene;
        private IContentSetPayload _contentSet;
        private string[] _colorsBlacklist;
        private Camera _camera;

        private GameObject _levelEndAreaGo;
        
        private IClickableController _homeButton;
        private IClickableController _earButton;
        
        private IClickableController _pictureButton;
        private IClickableController _submitButton;
        private IClickableController _curtainButton;
        private IClickableController _floorButton;
        private IClickableController _trayButton;

        private TileDropTarget[] _benchTargets;

        private bool _didInteractWithSlider;
        
        /// <summary>
        /// The action that stops whichever prompt ActivateSubmitButton started. It is null whenever
        /// nothing is left to cancel, so InterruptVO checks it before calling it.
        /// </summary>
        protected Action OnCancelVO;
        
        /// <summary>
        /// Stores the inputs before any step runs, because each step reads _transform, _data or
        /// _scene. The returned promise covers the whole sequence of setup steps.
        /// </summary>
        public IPromise Setup(Transform transform, GameWorldData data, IScene scene, IContentSetPayload contentSet, string[] colorsBlacklist)
        {
            _transform = transform;
            _data = data;
            _scene = scene;
            _contentSet = contentSet;
            _colorsBlacklist = colorsBlacklist;

            // Assigning no-op handlers drops any earlier subscribers and makes the Invoke calls in
            // the click forwarders safe even when nobody has subscribed.
            HomeButtonClicked = (x, y) => { };
            EarButtonClicked = (x, y) => { };
            SubmitButtonClicked = (x, y) => { };
            CurtainButtonClicked = (x, y) => { };
            FloorButtonClicked = (x, y) => { };
            TrayButtonClicked = (x, y) => { };

            // Order matters. The shadow factory gets its prefabs before SetupShadows makes tiles
            // create shadows with it. SetupReferences comes last and fills StageAnimator and
            // SliderScript, which the toggle methods need.
            return (new Promise())
                .Sequence(new Func<IPromise>[] {
                    ValidateData,
                    SetupCameras,
                    SetupShadowFactory,
                    SetupEarButton,
                    SetupPictureButton,
                    SetupSubmitButton,
                    SetupCurtainButton,
                    SetupFloorButton,
                    SetupTrayButton,
                    SetupShadows,
                    SetupReferences });
        }

        private IPromise SetupShadows()
        {
            // Only tile shadows under the HubRoom child are set up. Each one builds its shadow
            // right away through the shared shadow factory.
            GameObject handRoot = _transform.GetChildGameObject("HubRoom", true);

            // With no includeInactive argument, Unity returns only components on active objects,
            // so a shadow that is inactive at this point gets no services.
            TileShadow[] tileShadows = handRoot.GetComponentsInChildren<TileShadow>();

            foreach (var tileShadow in tileShadows)
            {
                tileShadow.SetupServices(_shadowFactory, _jsonService, _textureFactory);
            }
            
            return Promise.Resolved();
        }
        
        private IPromise SetupHomeButton()
        {
            GameObject homeButtonGo = _transform.GetChildGameObject(_data.HomeButtonPath, true);

            if (homeButtonGo == null)
            {
                return OnSetupException("Home button not found. Exiting.");
            }

            _homeButton = _clickableFactory.CreateDefault(homeButtonGo);
            _homeButton.ButtonClicked += OnHomeButtonClicked;

            return Promise.Resolved();
        }
        
        private IPromise SetupEarButton()
        {
            GameObject earButtonGo = _transform.GetChildGameObject(_data.EarButtonPath, true);

            if (earButtonGo == null)
            {
                return OnSetupException("Ear button not found. Exiting.");
            }

            // Exposed so gameplay code can refer to the ear button's position.
            EarButtonTransform = earButtonGo.transform;
            _earButton = _clickableFactory.CreateDefault(earButtonGo);
            _earButton.ButtonClicked += OnEarButtonClicked;
            Debug.Log("Ear button created.");
            return Promise.Resolved();
        }
        
        private IPromise SetupPictureButton()
        {
            GameObject pictureButtonGo = _transform.GetChildGameObject(_data.PictureButtonPath, true);

            if (pictureButtonGo == null)
            {
                return OnSetupException("Picture button not found. Exiting.");
            }

            _pictureButton = _clickableFactory.CreateDefault(pictureButtonGo);
            // Picture taps go through the ear button's handler, so they also interrupt the
            // voice-over and raise EarButtonClicked. No separate picture event exists.
            _pictureButton.ButtonClicked += OnEarButtonClicked;

            // GetComponent returns null if the picture object has no BoxCollider, and this step
            // does not check for that.
            PictureButtonCollider = pictureButtonGo.GetComponent<BoxCollider>();
            Debug.Log("Picture button created.");
            return Promise.Resolved();
        }
        
        private IPromise SetupCurtainButton()
        {
            GameObject curtainButtonGo = _transform.GetChildGameObject(_data.CurtainButtonPath, true);

            if (curtainButtonGo == null)
            {
                return OnSetupException("Curtain button not found. Exiting.");
            }

            CurtainButtonTransform = curtainButtonGo.transform;
            // A copy of the position at setup time. Later movement of the curtain button does not
            // update it.
            CurtainButtonPosition = CurtainButtonTransform.position;
            _curtainButton = _clickableFactory.CreateDefault(curtainButtonGo);
            _curtainButton.ButtonClicked += OnCurtainButtonClicked;
            Debug.Log("Curtain button created.");
            return Promise.Resolved();
        }
        
        private IPromise SetupFloorButton()
        {
            // Unlike the other buttons, the floor and tray objects use fixed paths under HubRoom
            // instead of paths from GameWorldData.
            GameObject floorButtonGo = _transform.GetChildGameObject("HubRoom/Stage/Stage_Master/Stage_Base_grp/Stage_Ctrl_Base/Platform/ShadowCollider", true);

            if (floorButtonGo == null)
            {
                return OnSetupException("Floor button not found. Exiting.");
            }

            _floorButton = _clickableFactory.CreateDefault(floorButtonGo);
            _floorButton.ButtonClicked += OnFloorButtonClicked;
            Debug.Log("Floor button created.");
            return Promise.Resolved();
        }
        
        private IPromise SetupTrayButton()
        {
            GameObject trayGo = _transform.GetChildGameObject("HubRoom/Stage/Stage_Master/Stage_Base_grp/Stage_Ctrl_Base/Shelf_Master/Shelf", true);

            if (trayGo == null)
            {
                return OnSetupException("Tray button not found. Exiting.");
            }

            _trayButton = _clickableFactory.CreateDefault(trayGo);
            _trayButton.ButtonClicked += OnTrayButtonClicked;
            Debug.Log("Tray button created.");
            return Promise.Resolved();
        }

        private IPromise SetupReferences()
        {
            // Stage animator
            GameObject stageGo = _transform.GetChildGameObject(_data.StagePath, true);
            StageAnimator = stageGo.GetComponent<Animator>();
            
            // Slider script
            SliderScript = GameObject.FindObjectOfType<SentenceShowSlider>();
            // Starting a slider drag cuts off the inactivity voice-over and any pending slider
            // prompt, the same way an ear or submit click does.
            SliderScript.StartDraggingCallback = InterruptVO;
            
            // FindObjectsOfType searches every loaded scene object, not only children of
            // _transform. Each audience tile gets the game coroutine service rather than the
            // shadow factory.
            AudienceTiles = GameObject.FindObjectsOfType<AudienceTile>();
            foreach (AudienceTile tile in AudienceTiles)
            {
                tile.SetupServices(CoroutineService, _jsonService, _textureFactory);
            }
            return Promise.Resolved();
        }
        
        private IPromise SetupSubmitButton()
        {
            GameObject submitButtonGo = _transform.GetChildGameObject(_data.SubmitButtonPath, true);

            if (submitButtonGo == null)
            {
                return OnSetupException("Submit button not found. Exiting.");
            }

            SubmitButtonTransform = submitButtonGo.transform;
            _submitButton = _clickableFactory.CreateDefault(submitButtonGo);
            _submitButton.ButtonClicked += OnSubmitButtonClicked;
            Debug.Log("Submit button created.");
            return Promise.Resolved();
        }

        private IPromise ValidateData()
        {
            return Promise.Resolved();
        }

        private IPromise SetupCameras()
        {
            Transform cameraTransform = _transform.GetChild(_data.CameraPath, true);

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
        
        public void StopAllAudio()
        {
            _gameAudioService.StopAllInLayer("General");
        }

        /// <summary>
        /// Runs when the submit button is first enabled. It gives the player three seconds to use
        /// the slider, and then speaks a prompt to drag it if they have not. For example, if the
        /// slider sets DidInteractWithSlider during the wait, the check after the wait fails and
        /// nothing plays. If the submit or ear button is turned off during the wait, the prompt is
        /// skipped as well.
        /// </summary>
        private IEnumerator<float> ActivateSubmitButton()
        {
            TrayHasBeenFilled = true;

            if (SubmitButtonEnabled && !ForceCorrectAnswer) 
                SliderScript.PlaySliderAttract();
            
            // The flag is cleared before the wait so that only interaction during these three
            // seconds counts.
            SliderScript.DidInteractWithSlider = false;
            yield return CoroutineService.WaitForSeconds(3f);

            if (SubmitButtonEnabled && !ForceCorrectAnswer && EarButtonEnabled &&
                !SliderScript.DidInteractWithSlider)
            {
                // The practice controller can supply its own slider feedback. Its cancel method is
                // stored for the length of that coroutine and cleared once the coroutine finishes.
                if (PracticeGameplayController.WaPromptSlider == true)
                {
                    OnCancelVO = PracticeGameplayController.CancelWAFeedbackOneSlider;
                    yield return CoroutineService.WaitUntilDone(CoroutineService.Run(PracticeGameplayController.PlayWAFeedbackOneSlider()));
                    OnCancelVO = null;
                }
                else
                {
                    // The cancel action stops this narration clip and clears itself, so a second
                    // InterruptVO call does nothing.
                    OnCancelVO = () =>
                    {
                        _gameAudioService.Stop("narr_drag_the_slider_and_read_out_loud_to_check_your_answer", true);
                        OnCancelVO = null;
                    };
                    // Clears the cancel action when playback ends normally, so a later interrupt
                    // does not try to stop a clip that has already finished.
                    _gameAudioService.Play("narr_drag_the_slider_and_read_out_loud_to_check_your_answer").Then(() =>
                    {
                        OnCancelVO = null;
                    });
                }
            }
        }

        /// <summary>
        /// Always interrupts the practice controller's inactivity voice-over. It then runs and
        /// clears any pending cancel action from ActivateSubmitButton.
        /// </summary>
        private void InterruptVO()
        {
            PracticeGameplayController.InterruptInactivityVO();
            if (OnCancelVO != null)
            {
                OnCancelVO();
                OnCancelVO = null;
            }
        }

        private IPromise SetupShadowFactory()
        {
            // The factory is given the scene root before the prefab loads start. The two loads run
            // at the same time, and each hands its loaded object to the factory as the round or
            // square prefab.
            _shadowFactory.Setup(_scene.GameObject.transform);

            IPromise roundShadowLoaded =_contentLoadingService.CreateEntity(_scene, _data.RoundShadowPrefabKey).Chain(OnRoundShadowCreated);
            IPromise shadowSquareLoaded = _contentLoadingService.CreateEntity(_scene, _data.ShadowSquarePrefabKey).Chain(OnSquareShadowLoaded);

            // The step finishes only when both prefab loads have completed and been handed to the
            // factory.
            return PromiseUtilities.All(roundShadowLoaded, shadowSquareLoaded);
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
        /// Logs the message as fatal and reports it to the activity service as a critical error. It
        /// returns a failed promise for the calling setup step to hand back to the sequence.
        /// </summary>
        private IPromise OnSetupException(string exceptionMessage)
        {
            _logService.Fatal(exceptionMessage);
            _activityService.ReportError(ErrorSeverity.Critical, exceptionMessage);
            return Promise.Failed(new Exception(exceptionMessage));    
        }

        private void OnHomeButtonClicked(object sender, ClickableEventArgs args)
        {
            // Safe without a null check, because Setup assigns a no-op handler to every event.
            HomeButtonClicked.Invoke(sender, args);
        }

        private void OnEarButtonClicked(object sender, ClickableEventArgs args)
        {
            InterruptVO();
            EarButtonClicked.Invoke(sender, args);
        }

        private void OnSubmitButtonClicked(object sender, ClickableEventArgs args)
        {
            InterruptVO();
            SubmitButtonClicked.Invoke(sender, args);
        }

        private void OnCurtainButtonClicked(object sender, ClickableEventArgs args)
        {
            CurtainButtonClicked.Invoke(sender, args);
        }
        
        private void OnFloorButtonClicked(object sender, ClickableEventArgs args)
        {
            FloorButtonClicked.Invoke(sender, args);
        }
        
        private void OnTrayButtonClicked(object sender, ClickableEventArgs args)
        {
            TrayButtonClicked.Invoke(sender, args);
        }

        public void ShowMainArea()
        {
            _camera.enabled = true;
            if (_levelEndAreaGo != null)
                _levelEndAreaGo.SetActive(false);
        }
        
        /// <summary>
        /// The enable branch does nothing if the button is already enabled, so repeated calls
        /// replay no animation or sound. The disable branch runs every time it is called.
        /// </summary>
        public void ToggleSubmitButton(bool toggle, bool glow = false)
        {
            if (toggle)
            {
                if (!SubmitButtonEnabled)
                {
                    if (!ForceCorrectAnswer)
                        PracticeGameplayController.ToggleReadOutLoudIcon(true);

                    // Plays the speaker swivel trigger and sound only on the first enable during
                    // this controller's lifetime.
                    if (!SwiveledSubmitStand)
                    {
                        StageAnimator.SetTrigger("SpeakerRButton");
                        _gameAudioService.Play("DSA_Speakes_Swivel_SFX");
                        SwiveledSubmitStand = true;
                    }

                    SubmitButtonEnabled = true;
                    // Starts the slider-prompt coroutine only on the first enable, because
                    // ActivateSubmitButton sets TrayHasBeenFilled as soon as it runs.
                    if (!TrayHasBeenFilled)
                    {
                        CoroutineService.Run(ActivateSubmitButton());
                    }
                    
                    // Unity keeps an animator trigger set until a transition uses it. Clearing
                    // both triggers first stops a leftover ButtonRDown from firing after this
                    // ButtonRUp.
                    StageAnimator.ResetTrigger("ButtonRUp");
                    StageAnimator.ResetTrigger("ButtonRDown");
                    StageAnimator.SetTrigger("ButtonRUp");

                    if (glow)
                        StageAnimator.SetTrigger("ButtonRGlowOnWithGlow");
                    else
                        StageAnimator.SetTrigger("ButtonRGlowButtonOn");
                }
            }
            else
            {
                // Also stops the slider attract and hides the read-out-loud icon, so none of the
                // submit-related cues stay on while the button is down.
                SubmitButtonEnabled = false;
                SliderScript.StopSliderAttract(true);
                PracticeGameplayController.ToggleReadOutLoudIcon(false);
                StageAnimator.ResetTrigger("ButtonRUp");
                StageAnimator.ResetTrigger("ButtonRDown");
                StageAnimator.SetTrigger("ButtonRDown");
                StageAnimator.SetTrigger("ButtonRGlowOff");
            }
        }

        /// <summary>
        /// Works like ToggleSubmitButton but for the left button's triggers. Unlike that method,
        /// both branches always run, so enabling an already enabled button replays its animation.
        /// </summary>
        public void ToggleEarButton(bool toggle, bool glow = false)
        {
            if (toggle)
            {
                EarButtonEnabled = true;
                StageAnimator.ResetTrigger("ButtonLUp");
                StageAnimator.ResetTrigger("ButtonLDown");
                StageAnimator.SetTrigger("ButtonLUp");
                
                if (glow)
                    StageAnimator.SetTrigger("ButtonLGlowOnWithGlow");
                else
                    StageAnimator.SetTrigger("ButtonLGlowButtonOn");
            }
            else
            {
                EarButtonEnabled = false;
                StageAnimator.ResetTrigger("ButtonLUp");
                StageAnimator.ResetTrigger("ButtonLDown");
                StageAnimator.SetTrigger("ButtonLDown");
                StageAnimator.SetTrigger("ButtonLGlowOff");
            }
        }

        /// <summary>
        /// Blocks input on the tile in each bench slot. The as cast gives null for an empty slot or
        /// a tile of another type, and those slots are skipped.
        /// </summary>
        public void BlockAllTileInput()
        {
            for (int i = 0; i < PracticeGameplayController.SpawnLocations.BenchTargets.Length; ++i)
            {
                var tile = PracticeGameplayController.SpawnLocations.BenchTargets[i].GetTileInUse() as SentenceShowTile;
                if (tile != null)
                    tile.InputBlocked = true;
            }
        }
        
        public void BlockAllTileInputExceptFirst()
        {
            // Expects at least one bench target. If slot 0 is empty, tile0 is null and every
            // active tile is blocked.
            var tile0 = PracticeGameplayController.SpawnLocations.BenchTargets[0].GetTileInUse() as SentenceShowTile;
            foreach (SentenceShowTile activeTile in PracticeGameplayController.ActiveTiles)
            {
                if (activeTile != tile0)
                    activeTile.InputBlocked = true;
            }
        }
        
        /// <summary>
        /// Goes over the practice controller's active tiles rather than the bench slots, so it
        /// reaches a possibly different set of tiles than BlockAllTileInput.
        /// </summary>
        public void EnableAllTileInput()
        {
            foreach (SentenceShowTile tile in PracticeGameplayController.ActiveTiles)
            {
                tile.InputBlocked = false;
            }
        }

        /// <summary>
        /// Does the reverse of ShowMainArea by turning the game camera off and showing the
        /// level-end object if one is present.
        /// </summary>
        public void ShowLevelEndArea()
        {
            _camera.enabled = false;
            if (_levelEndAreaGo != null)
                _levelEndAreaGo.SetActive(true);
        }
    }
}
