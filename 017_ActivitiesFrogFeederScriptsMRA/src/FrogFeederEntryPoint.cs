/*
 * Sets up and runs the frog feeder activity scene. Zenject injects shared services, and Start
 * launches an async Initialize. Initialize builds the core model from the configuration, loads
 * voice clips and images, prepares transitions and the UI, sets up round one and hands the model
 * to the game. If that round is a video round, a tutorial video plays first and a transition then
 * starts the game. Otherwise the loading screen is dismissed and the first round starts at once.
 * UI events lead to cancel, replay, click sound and back-popup handlers. Voice-over playback
 * shares one cancellation source, so each new voice line cancels the token that the previous
 * line's wait was given.
 */
using System.Collections.Generic;
using System.Threading;
using Activities.FrogFeeder.Scripts.Core;
using Activities.FrogFeeder.Scripts.Unity;
using CYDAVIK.ActivityFramework;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.AudioService;
using CYDAVIK.MasteryAnalyticsService.Activity;
using CYDAVIK.MasteryPopupService.Services;
using CYDAVIK.MasteryUI.API.Audio;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using CYDAVIK.VideoPlayerService.Factories;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Zenject;
using Debug = UnityEngine.Debug;

namespace Activities.FrogFeeder.Scripts.MRA
{
    public class FrogFeederEntryPoint : MonoBehaviour
    {
        [SerializeField] private FrogFeederUiController _frogFeederUiController;
        [SerializeField] private FrogFeederVideoController _frogFeederVideoController;
        [SerializeField] private Transform _transitionTransform;
        [SerializeField] private Camera _mainCamera;
        [SerializeField] private Camera _transitionCamera;
        [SerializeField] private GameObject _screenMaskObject;
        [SerializeField] private FrogFeederGame _game;
        [SerializeField] private FrogFeederSfxPlayer _sfxPlayer;

        private LoadingScreenActions _loadingScreenActions;
        private MasterySharedPopupsService _masterySharedPopupsService;
        private IMasteryUIAudioService _masteryUIAudioService;
        private ActivityEvents _activityEvents;
        private IMasteryActivityAnalyticsService _activityAnalyticsService;
        private StateContainer _stateContainer;
        private VideoPlayerFactory _videoPlayerFactory;
        private CYDAVIK.MasteryAnalyticsService.Video.IVideoAnalyticsService _videoAnalyticsService;
        private IActivityTransitionService _activityTransitionService;
        private IGeneralSettingsDeserializerService _generalSettingsDeserializer;
        private ITemplatesAudioService _templatesAudioService;
        private AddressableLoader _addressableLoader;
        private CYDAVIK.AudioService.AudioService _audioService;

        private FrogFeederCoreModel _model;
        private ImageLoader _imageLoader;

        private RoundController[] _roundControllers;

        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Initialize reads every field set here, so this injection has to happen before Start
        /// runs.
        /// </summary>
        [Inject]
        private void InjectDependencies(LoadingScreenActions loadingScreenActions,
            MasterySharedPopupsService masterySharedPopupsService,
            IMasteryUIAudioService masteryUIAudioService,
            ActivityEvents activityEvents,
            IMasteryActivityAnalyticsService activityAnalyticsService,
            StateContainer stateContainer,
            VideoPlayerFactory videoPlayerFactory,
            CYDAVIK.MasteryAnalyticsService.Video.IVideoAnalyticsService videoAnalyticsService,
            IActivityTransitionService activityTransitionService,
            IGeneralSettingsDeserializerService generalSettingsDeserializer,
            ITemplatesAudioService templatesAudioService,
            AddressableLoader addressableLoader,
            CYDAVIK.AudioService.AudioService audioService)
        {
            _loadingScreenActions = loadingScreenActions;
            _masterySharedPopupsService = masterySharedPopupsService;
            _masteryUIAudioService = masteryUIAudioService;
            _activityEvents = activityEvents;
            _activityAnalyticsService = activityAnalyticsService;
            _stateContainer = stateContainer;
            _videoPlayerFactory = videoPlayerFactory;
            _videoAnalyticsService = videoAnalyticsService;
            _activityTransitionService = activityTransitionService;
            _generalSettingsDeserializer = generalSettingsDeserializer;
            _templatesAudioService = templatesAudioService;
            _addressableLoader = addressableLoader;
            _audioService = audioService;
        }

        private void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Each await finishes before the next step, and the order matters. The model comes first
        /// because every load reads its Data. SetUpRoundOne runs before the game is initialized and
        /// before IsCurrentRoundVideoRound is checked, since that check reads the current round.
        /// </summary>
        private async void Initialize()
        {
            _masteryUIAudioService.Initialize();

            _model = new FrogFeederCoreModel(_stateContainer.Configuration.Data);
            
            // The playback delegates are assigned before the sfx player is initialized and loads
            // clips, so any sound it plays goes through PlayAudioClip or PlayAudioFromAddress.
            SetAudioDelegates();
            _sfxPlayer.Initialize(_addressableLoader);
            await _sfxPlayer.LoadVoClips(_model.Data.VoAddresses);

            _imageLoader = new ImageLoader(_addressableLoader);
            await _imageLoader.LoadImages(_model.Data.ImageAddresses);
            
            await _activityTransitionService.Init(_model.Data.ActivityTransitionDefinitions);
            
            SetUiDelegates();
            _frogFeederUiController.Initialize(_model.Data.DefaultRoundCount);
            
            _model.SetUpRoundOne();
            // The game's completion is wired to CompleteActivity, which only raises the activity
            // end event.
            _game.OnCompleteActivity += CompleteActivity;
            _game.Initialize(_model, _imageLoader);

            if (_model.IsCurrentRoundVideoRound)
            {
                // The transition camera is taken out of the main camera's URP stack while the
                // video player is created, then stacked again before the video starts.
                List<Camera> mainCameraStack = _mainCamera.GetUniversalAdditionalCameraData().cameraStack;
                mainCameraStack.Remove(_transitionCamera);
                await _frogFeederVideoController.Initialize(_videoPlayerFactory, _videoAnalyticsService);
                mainCameraStack.Add(_transitionCamera);
                // PlayTutorialVideo is async void and is not awaited, so Initialize returns while
                // the video setup carries on.
                PlayTutorialVideo(_model.CurrentRoundVideoUrl);
            }
            else
            {
                // This path skips the video. The screen mask is hidden and the loading screen is
                // dismissed before the first round starts.
                _screenMaskObject.SetActive(false);
                
                await _loadingScreenActions.DismissLoadingScreen(false);
                StartActivity();
            }
        }
        
        private async void PlayTutorialVideo(string tutorialVideoUrl)
        {
            // The mask covers the screen while the URL loads and is hidden only after the loading
            // screen is dismissed.
            _screenMaskObject.SetActive(true);
            
            await _frogFeederVideoController.SetVideoUrl(tutorialVideoUrl);
            
            await _loadingScreenActions.DismissLoadingScreen(false);
            _screenMaskObject.SetActive(false);
            
            // The subscription comes before PlayVideo, so a completed or skipped video reaches
            // ReturnFromTutorialVideo.
            _frogFeederVideoController.OnReturnFromVideo += ReturnFromTutorialVideo;
            _frogFeederVideoController.PlayVideo(tutorialVideoUrl);
        }

        private void ReturnFromTutorialVideo()
        {
            // Unsubscribing first means a later return from any video will not start the activity
            // a second time.
            _frogFeederVideoController.OnReturnFromVideo -= ReturnFromTutorialVideo;
            // The transition service receives HideVideoPlayer and StartActivity as callbacks,
            // along with the transform the animation uses, and decides when to call each one.
            _activityTransitionService.TriggerTransitionAnimation(
                _frogFeederVideoController.HideVideoPlayer, 
                StartActivity,
                _transitionTransform);
        }

        private void SetUiDelegates()
        {
            _frogFeederUiController.OnCancelActivity += CancelActivity;
            _frogFeederUiController.OnReplayPressed += ReplayPrompt;
            _frogFeederUiController.PlayClickAudioEvent += PlayUiClickAudio;
            _frogFeederUiController.DisplayBackPopupEvent += DisplayBackPopup;
        }

        private void SetAudioDelegates()
        {
            _sfxPlayer.PlayLoadedAudio = PlayAudioClip;
            _sfxPlayer.PlayUnloadedAudio = PlayAudioFromAddress;
        }

        private void StartActivity()
        {
            _game.StartFirstRound();
        }

        private void CancelActivity()
        {
            // The analytics cancel event, with reason "playerQuit", is sent before the cancel
            // event is raised. The event may be unset, so it is null-checked.
            _activityAnalyticsService.DispatchActivityCancelAnalyticsEvent("playerQuit");
            _activityEvents.ActivityCancelEvent?.RaiseEvent();
        }

        private void CompleteActivity()
        {
            _activityEvents.ActivityEndEvent?.RaiseEvent();
        }

        private void ReplayPrompt()
        {
            // A replay plays the instructions again and starts the inactivity timer.
            _game.PlayInstructions(startInactiveTimer: true);
        }

        private async void DisplayBackPopup()
        {
            // The first callback cancels the activity. The second makes the back button visible
            // again.
            await _masterySharedPopupsService.DisplayActivityExitPopup(() =>
            {
                CancelActivity();
            }, () =>
            {
                _frogFeederUiController.ShowBackButton(visible: true);
            });
        }

        /// <summary>
        /// Plays a voice-over by its addressable address. Only waits on the VO mixer group can be
        /// cancelled; other groups wait with CancellationToken.None until the audio is done.
        /// </summary>
        private async UniTask PlayAudioFromAddress(string voAddress, MixerGroupNames mixerGroupName)
        {
            bool shouldInterruptVo = PrepareVoToken(mixerGroupName);
            // For example, a VO-group call gets the fresh source's token, while an SFX-group call
            // gets None and leaves the VO source alone.
            CancellationToken cancellationToken = shouldInterruptVo ? _cancellationTokenSource.Token : CancellationToken.None;
            var audioPlayInstance = await _templatesAudioService.PlayAudio(voAddress, null, mixerGroupName, MultiPlayHandlingType.Restart);
            await _templatesAudioService.WaitUntilAudioIsDone(audioPlayInstance, cancellationToken);
        }

        /// <summary>
        /// Plays a clip that is already loaded, through the audio service directly, and waits on it
        /// under the same VO cancellation rule.
        /// </summary>
        private async UniTask PlayAudioClip(AudioClip audioClip, MixerGroupNames mixerGroupName)
        {
            bool shouldInterruptVo = PrepareVoToken(mixerGroupName);
            CancellationToken cancellationToken = shouldInterruptVo ? _cancellationTokenSource.Token : CancellationToken.None;
            // Restart handling stops an earlier play of the same sound on this mixer group rather than
            // layering it.
            var audioPlayInstance = _audioService.PlaySound(audioClip, mixerGroupName, MultiPlayHandlingType.Restart);
            await _templatesAudioService.WaitUntilAudioIsDone(audioPlayInstance, cancellationToken);
        }

        /// <summary>
        /// For the VO group, this cancels and disposes the previous source and creates a new one.
        /// For example, if line A is waiting on token T1 and line B arrives, T1 is cancelled, A's
        /// wait ends, and B waits on T2. Any other group returns false and leaves the source
        /// untouched.
        /// </summary>
        private bool PrepareVoToken(MixerGroupNames mixerGroupName)
        {
            if (mixerGroupName != MixerGroupNames.VO)
            {
                return false;
            }

            // The null-conditional calls cover the first VO request, when no source exists yet.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            return true;
        }

        private void PlayUiClickAudio()
        {
            // The sound is played by the key "SFXClick".
            _masteryUIAudioService?.Play("SFXClick");
        }
    }
}
