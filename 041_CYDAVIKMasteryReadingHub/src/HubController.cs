/*
 * Runs the reading hub scene from entry through to launching an activity. Start clears the payload
 * cache and all audio, reads the selected profile, fetches hub content and queues its activities
 * for preloading, fills the boxes, sends a recommendation analytics event and dismisses the
 * loading screen. It then plays the first-time or the regular timelines, chosen by FtueStatus, and
 * only after that enables the boxes and the avatar button. A box click locks the hub, plays the
 * selection timeline bound to that box and waits for SignalActivityStart before loading the
 * activity. The avatar button opens an exit popup whose choices send analytics, and the Yes choice
 * also raises the hub exit event.
 */
using CYDAVIK.ActivityPreloader.Runtime;
using CYDAVIK.ActivityRemoteLoader.Loader;
using CYDAVIK.AudioService;
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.MasteryAnalyticsService.Activity;
using CYDAVIK.MasteryAnalyticsService.Application;
using CYDAVIK.MasteryHub.API;
using CYDAVIK.MasteryHub.Data;
using CYDAVIK.MasteryHub.Events;
using CYDAVIK.MasteryPopupService.Data;
using CYDAVIK.MasteryPopupService.Interfaces;
using CYDAVIK.MasteryUI.API.Avatar;
using CYDAVIK.MasteryUI.Avatar;
using CYDAVIK.MasteryUserSession.Interfaces;
using CYDAVIK.MasteryReadingHub.Components;
using CYDAVIK.MasteryReadingHub.Components.DailyMeter;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

namespace CYDAVIK.MasteryReadingHub
{
    public class HubController : MonoBehaviour
    {
        /// <summary>
        /// Name of the output track in _activitySelectedTimeline that OnBoxClick rebinds to the
        /// clicked box's Animator.
        /// </summary>
        private const string gameBoxAnimationTrackName = "Game Box Animation Track";
        /// <summary>
        /// Format string whose {0} is filled with the selected profile's name in OnBackButton.
        /// </summary>
        private const string ExitGameMsg = "Hi {0}, are you sure you want to leave the game?";
        private const string ExitGameHeader = "Exit The Game";
        /// <summary>
        /// Voice-over addressable keys passed to the popup service for the prompt and for its No
        /// and Yes buttons.
        /// </summary>
        private const string ExitPopupVO = "MasteryHub_narrator_do_you_want_to_sto_s";
        private const string ExitNoButtonVO = "MasteryHub_narrator_no_s";
        private const string ExitYesButtonVO = "MasteryHub_narrator_yes_s";
        private const string ExitNoButtonText = "No";
        private const string ExitYesButtonText = "Yes";
        /// <summary>
        /// Element IDs sent with InteractionClicked to the application analytics service: one for
        /// each exit popup outcome, one for opening the popup and one for launching an activity.
        /// </summary>
        private const string BackButtonNoAnalyticsMessage = "hub_back_button_no";
        private const string BackButtonYesAnalyticsMessage = "Hub_back_button_yes";
        private const string BackButtonXAnalyticsMessage = "hub_back_button_x";
        private const string HubActivityLaunchAnalyticsMessage = "hub_activity_launch";
        private const string HubBackButtonIDAnalyticsMessage = "hub_back_button";
        private const string InteractionClicked = "Clicked";
        
        
        #region Inspector fields
        [Tooltip("Attachment point for the Player Avatar Button.")]
        [SerializeField] private Transform _avatarAttachment;
        /// <summary>
        /// Boxes are filled in order, one per activity, and SetupHub hides any box beyond the
        /// activity count.
        /// </summary>
        [SerializeField] private HubBox[] _hubBoxes;
        [SerializeField] private DailyMeter _dailyMeter;

        [Header("Hub Sequences")]
        [Tooltip("A background music sequence that automatically plays when the scene starts. Pauses during dance parties, but not during pause events.")]
        [SerializeField] private PlayableDirector _backgroundMusicTimeline;
        [SerializeField] private PlayableDirector _ftueIntroTimeline;
        /// <summary>
        /// From each list like this one, a single entry is picked with Random.Range(0, Count),
        /// whose upper bound is exclusive, so every index from 0 to Count-1 can come up.
        /// </summary>
        [SerializeField] private List<PlayableDirector> _ftueMidRollTimelines;
        [SerializeField] private PlayableDirector _ftueOutroTimeline;
        [Tooltip("The sequences to play when the user starts the hub and has no other sequences. Only one will be chosen at random to play."), SerializeField] private List<PlayableDirector> _welcomeBackTimelines;
        [Tooltip("The sequence for transitioning into the daily meter fill animation."), SerializeField] private PlayableDirector _dailyMeterTransitionInTimeline;
        /// <summary>
        /// This loop is not awaited: it is started before the meter animation and stopped once
        /// UpdateProgressAsync returns.
        /// </summary>
        [Tooltip("The sequence to loop as the daily meter fills."), SerializeField] private PlayableDirector _dailyMeterFillLoopTimeline;
        [Tooltip("The sequence for transitioning out of the daily meter fill animation."), SerializeField] private PlayableDirector _dailyMeterTransitionOutTimeline;
        /// <summary>
        /// Started without waiting, so it runs alongside the dance party intro and party timelines
        /// that follow it.
        /// </summary>
        [Tooltip("The sequence for transitioning out of the daily meter fill animation after the daily meter is completely filled."), SerializeField] private PlayableDirector _dailyMeterFullTransitionOutTimeline;
        [Tooltip("The sequences for intros leading into Bitsy's dance party. Only one will be chosen at random to play."), SerializeField] private List<PlayableDirector> _dancePartyIntroTimelines;
        [Tooltip("The sequences when Bitsy's dance party. Only one will be chosen at random to play."), SerializeField] private List<PlayableDirector> _dancePartyTimelines;
        [Tooltip("The sequence when the user is prompted to select an activity."), SerializeField] private PlayableDirector _activitySelectionTimeline;
        /// <summary>
        /// Both sequence paths start this loop without waiting at their end, and OnBoxClick stops
        /// it.
        /// </summary>
        [Tooltip("The sequence to loop as the user is prompted to select an activity."), SerializeField] private PlayableDirector _activitySelectionLoopTimeline;
        [Tooltip("The sequence when the user selects an activity."), SerializeField] private PlayableDirector _activitySelectedTimeline;
        #endregion

        #region Service fields
        private IActivityRemoteLoaderService _activityRemoteLoaderService;
        private LoadingScreenActions _loadingScreenActions;
        private AudioService.AudioService _audioService;
        private IHubAPIProcessor _hubAPIProcessor;
        private IManipulativeRegistrationService _manipulativeRegistrationService;
        private IUserSessionService _userSessionService;
        private IMasteryUIAvatarButtonService _masteryUIAvatarButtonService;
        private HubEvents _hubEvents;
        private IMasteryPopupService _masteryPopupService;
        private IMasteryApplicationAnalyticsService _masteryApplicationAnalyticsService;
        private IMasteryActivityAnalyticsService _masteryActivityAnalyticsService;
        private IActivityPreloaderService _activityPreloaderService;
        #endregion

        private HubInfo _hubInfo;
        private IProfile _selectedProfile;
        private StudentIconController _avatarController;
        
        /// <summary>
        /// Number of boxes that get an activity: the smaller of the activity count and the box
        /// count, or 0 when hub info or its list is null. For example, 5 activities and 3 boxes
        /// give 3.
        /// </summary>
        private int _activitiesAvailable => Mathf.Min(_hubInfo?.Activities?.Count ?? 0, _hubBoxes.Length);
        /// <summary>
        /// Read from PlayerPrefs on every access. When true, no avatar button is created and
        /// SetHubInteractability leaves it alone.
        /// </summary>
        private bool _isHomeschoolUser => PlayerPrefs.GetString("provider") == "homeschool";

        [Inject]
        private void InjectDependencies(IActivityRemoteLoaderService activityRemoteLoaderService,
            LoadingScreenActions loadingScreenActions, 
            AudioService.AudioService audioService, 
            IHubAPIProcessor hubAPIProcessor, 
            IManipulativeRegistrationService manipulativeRegistrationService,
            IUserSessionService userSessionService,
            IMasteryUIAvatarButtonService masteryUIAvatarButtonService,
            HubEvents hubEvents,
            IMasteryPopupService masteryPopupService, 
            IMasteryApplicationAnalyticsService masteryApplicationAnalyticsService,
            IMasteryActivityAnalyticsService masteryActivityAnalyticsService,
            IActivityPreloaderService activityPreloaderService) 
        {
            _activityRemoteLoaderService = activityRemoteLoaderService;
            _loadingScreenActions = loadingScreenActions;
            _audioService = audioService;
            _hubAPIProcessor = hubAPIProcessor;
            _manipulativeRegistrationService = manipulativeRegistrationService;
            _userSessionService = userSessionService;
            _masteryUIAvatarButtonService = masteryUIAvatarButtonService;
            _hubEvents = hubEvents;
            _masteryPopupService = masteryPopupService;
            _masteryApplicationAnalyticsService = masteryApplicationAnalyticsService;
            _masteryActivityAnalyticsService = masteryActivityAnalyticsService;
            _activityPreloaderService = activityPreloaderService;
        }

        private async void Start()
        {
            _hubEvents.HubEnterEvent.RaiseEvent(); // Raise Hub Enter event

            // Clear the actvitiy remote loader payload cache
            _activityRemoteLoaderService.ClearStartActivityPayloadCache();
            
            // Stop all SFX in progress and stop all buses
            _audioService.StopAllSounds();
            // A transition time of 0 switches to the snapshot at once.
            _audioService.TransitionToSnapshot(Snapshots.STOP_ALL_BUSES, 0f);
            
            // Only OperationCanceledException is caught here. The destroy token raises it when the
            // hub is destroyed while a sequence is awaited, and the empty catch ends Start
            // quietly.
            try
            {
                // The order matters: the profile is needed for the avatar button and the popup
                // text, and _hubInfo must be loaded before SetupHub, SendBiEvent and the
                // FtueStatus check read it.
                GetSelectedUser();
                await GetHubContent();
                await SetupHub();
                SendBiEvent();
                // Not awaited, so the loading screen closes while the sequences below begin.
                _loadingScreenActions.DismissLoadingScreen(false).Forget();
                
                // Any status other than Completed goes through the first-time sequences. The daily
                // meter is hidden for those users and the welcome-back and meter animations are
                // skipped.
                if (_hubInfo.HubEventsInfo.FtueStatus != FtueStatus.Completed)
                {
                    _dailyMeter.gameObject.SetActive(false);
                    await PlayFtueSequencesAsync(this.GetCancellationTokenOnDestroy());
                }
                else
                {
                    await PlayHubSequencesAsync(this.GetCancellationTokenOnDestroy());
                    PostDailyMeterInfo();
                }
                
                // Boxes and the avatar button become interactable only after the chosen sequences
                // have finished.
                SetHubInteractability(true);
                
            }
            catch (OperationCanceledException) {}
        }

        private void GetSelectedUser()
        {
            var userSession = _userSessionService.GetUserSession();
            _selectedProfile = userSession.SelectedProfile;
        }

        private async UniTask GetHubContent()
        {
            _hubInfo = await _hubAPIProcessor.Get();
            // Every returned activity is queued for preloading, including any beyond the number of
            // boxes.
            for (int i = 0; i < _hubInfo.Activities.Count; i++)
            {
                _activityPreloaderService.QueueActivityForPreloading(_hubInfo.Activities[i].Cid, true);
            }
        }

        private async UniTask SetupHub()
        {
            // Daily meter setup
            SetupDailyMeter();
            
            // Avatar setup (unnecessary for homeschool users)
            if (!_isHomeschoolUser)
            {
                await SetupAvatarButton();
            }
            
            // Cover Art
            for (var i = 0; i < _activitiesAvailable; i++)
            {
                // For each box that has an activity, the box is registered as a manipulative,
                // given the activity's fields and then asked to load its art.
                var currentBox = _hubBoxes[i];
                var manip = _manipulativeRegistrationService.RegisterGameObjectAsManipulative(currentBox.gameObject);
                currentBox.SetManipulative(manip);
                currentBox.Cid = _hubInfo.Activities[i].Cid;
                currentBox.AddressableKey = _hubInfo.Activities[i].BoxArtAddressableKey;
                currentBox.BoxType = _hubInfo.Activities[i].ActivityType;
                try
                {
                    // CatalogUrls[0] throws when the list is empty, and LoadAndSetBoxArt rethrows
                    // on failure. Both cases land in the catch below, which logs an error and
                    // keeps going, so the box keeps the material its meshes already had.
                    currentBox.CatalogUrl = _hubInfo.Activities[i].CatalogUrls[0];
                    await currentBox.LoadAndSetBoxArt();
                }
                catch (Exception)
                {
                    Debug.LogError($"Box art catalog URL for {currentBox.Cid} was not provided - using default.");
                }
                // Turned off even after a successful load has set it true; SetHubInteractability
                // turns the boxes back on once the sequences are done.
                currentBox.Interactable = false;
                currentBox.AddListener(OnBoxClick);
            }

            for (var j = 0; j < _hubBoxes.Length; j++)
            {
                // Boxes without an activity are deactivated. Every box's parent is then
                // deactivated as well, including the parents of active boxes.
                _hubBoxes[j].gameObject.SetActive(j < _activitiesAvailable);
                _hubBoxes[j].gameObject.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The meter starts at the previous value so the fill animation can run up to the current
        /// one. If progress went down, for example from 80 to 20, the meter shows the current value instead.
        /// </summary>
        private void SetupDailyMeter()
        {
            _dailyMeter.EdgeGlowStrength = 0; // Initialize the edge glow to zero
            // Equal values also take this branch. The fill animation in PlayHubSequencesAsync runs
            // only when the current value is strictly greater.
            if (_hubInfo.DailyMeterInfo.PreviousPercentage <= _hubInfo.DailyMeterInfo.CurrentPercentage)
            {
                _dailyMeter.SetProgressPercent(_hubInfo.DailyMeterInfo.PreviousPercentage);
            }
            else
            {
                _dailyMeter.SetProgressPercent(_hubInfo.DailyMeterInfo.CurrentPercentage);
            }
        }

        private async UniTask SetupAvatarButton()
        {
            // Awaited so that _avatarController exists before its button is wired up and before
            // SetHubInteractability uses it.
            _avatarController = await _masteryUIAvatarButtonService.CreateAndConfigureAvatarButton(_avatarAttachment, _selectedProfile);
            _avatarController.StudentButton.onClick.AddListener(OnBackButton);
        }

        private void PostDailyMeterInfo()
        {
        }

        private void SendBiEvent()
        {
            // Sized to all boxes, so a box never given an activity contributes its Cid as it
            // stands, which is null for a string that was never set.
            var cidList = new string[_hubBoxes.Length];
            for (var i = 0; i < cidList.Length; i++)
            {
                cidList[i] = _hubBoxes[i].Cid;
            }
            
            // Lists every activity the hub returned, which can be more than the number of boxes
            // shown.
            var activitiesRecommended = new string[_hubInfo.Activities.Count];
            for (var i = 0; i < activitiesRecommended.Length; i++)
            {
                activitiesRecommended[i] = _hubInfo.Activities[i].Cid;
            }
            
            // FtueStatus is sent as its enum name in upper case; for example, Completed becomes
            // COMPLETED.
            _masteryActivityAnalyticsService.DispatchActivityRecommendationAnalyticsEvent(activitiesRecommended,
                cidList,
                _hubInfo.AdaptiveInfo.NodeMap,
                _hubInfo.HubEventsInfo.FtueStatus.ToString().ToUpper());
        }

        private void OnBackButton()
        {
            // Logged as soon as the popup opens, before the user makes any choice.
            _masteryApplicationAnalyticsService.DispatchElementInteractEvent(HubBackButtonIDAnalyticsMessage, InteractionClicked);
            
            var popupConfig = new GenericPopupConfigData();
            popupConfig.BodyText = $"{string.Format(ExitGameMsg, _selectedProfile.Name)}";
            popupConfig.HeaderText = ExitGameHeader;
            // The X close button, the No button and the Yes button each send their own analytics
            // event, and only Yes leaves the hub.
            popupConfig.CloseButtonAction = () =>
            {
                StayAndPlayXButton();
            };
            popupConfig.PopupIconDefaultImage = GenericPopupConfigData.PopupIconImage.STAR;
            popupConfig.PopupButtonDataList = new List<GenericPopupConfigData.PopupButtonData>();
            popupConfig.PopupVoiceOverAddressableKey = ExitPopupVO;
            var noButtonData = new GenericPopupConfigData.PopupButtonData()
            {
                ButtonAction = () =>
                {
                    StayAndPlay();
                },
                ButtonColor = GenericPopupConfigData.PopupButtonData.PopupButtonColor.CORNFLOWERBLUE,
                ButtonOverrideText = ExitNoButtonText,
                ButtonVoiceOverAddressableKey = ExitNoButtonVO,
                ButtonIcon = GenericPopupConfigData.PopupButtonData.PopupButtonIcon.X,
            };
            popupConfig.PopupButtonDataList.Add(noButtonData);
            var yesButtonData = new GenericPopupConfigData.PopupButtonData()
            {
                ButtonAction = () =>
                {
                    StopAndLeave();
                },
                ButtonColor = GenericPopupConfigData.PopupButtonData.PopupButtonColor.GREEN,
                ButtonOverrideText = ExitYesButtonText,
                ButtonVoiceOverAddressableKey = ExitYesButtonVO,
                ButtonIcon = GenericPopupConfigData.PopupButtonData.PopupButtonIcon.CHECKMARK,
            };
            popupConfig.PopupButtonDataList.Add(yesButtonData);
            // Not awaited; the outcome is handled only through the button and close actions set
            // above.
            _masteryPopupService.ShowGenericPopup(popupConfig).Forget();
        }

        private void StopAndLeave()
        {
            _masteryApplicationAnalyticsService.DispatchElementInteractEvent(BackButtonYesAnalyticsMessage, InteractionClicked);
            // Preloading is stopped before the exit event is raised.
            _activityPreloaderService.Stop();
            _hubEvents.HubExitEvent.RaiseEvent();
        }
        
        private void StayAndPlayXButton()
        {
            _masteryApplicationAnalyticsService.DispatchElementInteractEvent(BackButtonXAnalyticsMessage, InteractionClicked);
        }

        private void StayAndPlay()
        {
            _masteryApplicationAnalyticsService.DispatchElementInteractEvent(BackButtonNoAnalyticsMessage, InteractionClicked);
        }

        /// <summary>
        /// Play the appropriate sequences for the player's point in the FTUE
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async UniTask PlayFtueSequencesAsync(CancellationToken cancellationToken)
        {
            // Intro and InProgress both end with the activity selection prompt, while Outro plays
            // only its own timeline. Any other value falls through and plays nothing before the
            // loop.
            switch (_hubInfo.HubEventsInfo.FtueStatus)
            {
                case FtueStatus.Intro:
                    await PlayTimelineAsync(_ftueIntroTimeline, cancellationToken);
                    await PlayTimelineAsync(_activitySelectionTimeline, cancellationToken);
                    break;
                case FtueStatus.InProgress:
                    await PlayTimelineAsync(_ftueMidRollTimelines[Random.Range(0, _ftueMidRollTimelines.Count)], cancellationToken);
                    await PlayTimelineAsync(_activitySelectionTimeline, cancellationToken);
                    break;
                case FtueStatus.Outro:
                    await PlayTimelineAsync(_ftueOutroTimeline, cancellationToken);
                    break;
            }
            
            // The selection loop starts without waiting in every case and runs until a box is
            // clicked.
            _activitySelectionLoopTimeline.Play();
        }

        /// <summary>
        /// Play the appropriate sequences normally once the user has completed the FTUE
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async UniTask PlayHubSequencesAsync(CancellationToken cancellationToken)
        {
            // Play random user welcome back timeline
            await PlayTimelineAsync(_welcomeBackTimelines[Random.Range(0, _welcomeBackTimelines.Count)], cancellationToken);
            
            // Daily Meter fill loop if appropriate
            if (_hubInfo.DailyMeterInfo.CurrentPercentage > _hubInfo.DailyMeterInfo.PreviousPercentage)
            {
                // Reached only when progress rose since the last visit. For example, 40 to 70
                // plays the fill, while 70 to 70 or 80 to 20 goes straight to the selection
                // prompt.
                await PlayTimelineAsync(_dailyMeterTransitionInTimeline, cancellationToken);
                
                _dailyMeterFillLoopTimeline.Play();
                // The meter animates from the previous value set in SetupDailyMeter up to the
                // current one, with the fill loop playing underneath until it finishes.
                await _dailyMeter.UpdateProgressAsync(_hubInfo.DailyMeterInfo.CurrentPercentage, cancellationToken);
                _dailyMeterFillLoopTimeline.Stop();

                // Play the dance party timeline on top if the daily meter reaches 100%
                if (_hubInfo.DailyMeterInfo.CurrentPercentage == 100f && _hubInfo.DailyMeterInfo.PreviousPercentage != 100f)
                {
                    // Reached when the meter first lands on exactly 100. The full-meter transition
                    // starts without waiting, so it overlaps the randomly picked dance party intro
                    // and party.
                    _dailyMeterFullTransitionOutTimeline.Play();
                    
                    await PlayTimelineAsync(_dancePartyIntroTimelines[Random.Range(0, _dancePartyIntroTimelines.Count)], cancellationToken);
                    
                    await PlayTimelineAsync(_dancePartyTimelines[Random.Range(0, _dancePartyTimelines.Count)], cancellationToken);
                }
                // Otherwise transition out of the Daily Meter back to the idle state
                else
                {
                    await PlayTimelineAsync(_dailyMeterTransitionOutTimeline, cancellationToken);
                }
            }
            
            // Play the user selection timeline
            await PlayTimelineAsync(_activitySelectionTimeline, cancellationToken);
            
            _activitySelectionLoopTimeline.Play();
        }
        
        private void SetHubInteractability(bool isEnabled)
        {
            // Only boxes that have an activity are touched, since SetupHub deactivated the rest.
            for (var i = 0; i < _activitiesAvailable; i++)
            {
                _hubBoxes[i].Interactable = isEnabled;
            }

            // Avatar setup (unnecessary for homeschool users)
            if (!_isHomeschoolUser)
            {
                // Uses the same homeschool check as SetupHub, because homeschool users never get
                // an avatar controller.
                _avatarController.StudentButton.interactable = isEnabled;
            }
        }

        /// <summary>
        /// Stops preloading and locks the hub so that no other box and not the back button can be
        /// used while the selection plays, then waits for SignalActivityStart before loading the
        /// chosen activity.
        /// </summary>
        private async void OnBoxClick(HubBox hubBox)
        {
            _activityPreloaderService.Stop();
            SetHubInteractability(false);
            _masteryApplicationAnalyticsService.DispatchElementInteractEvent(HubActivityLaunchAnalyticsMessage, InteractionClicked);
            
            _activitySelectionLoopTimeline.Stop();
            // Rebinds the track named gameBoxAnimationTrackName to the clicked box's Animator, so
            // one shared timeline animates whichever box was chosen. The cast requires the
            // director's asset to be a TimelineAsset.
            foreach (var track in (_activitySelectedTimeline.playableAsset as TimelineAsset).GetOutputTracks())
            {
                if (track.name == gameBoxAnimationTrackName)
                {
                    var animator = hubBox.GetComponent<Animator>();
                    _activitySelectedTimeline.SetGenericBinding(track, animator);
                }
            }
            
            _activitySelectedTimeline.Play();

            // A one-shot handler completes this source when SelectionAnimationCompleted fires and
            // then unsubscribes itself, so each click waits for exactly one signal.
            var utcs = new UniTaskCompletionSource();
            Action onSelectionAnimationCompleted = null;
            onSelectionAnimationCompleted = () =>
            {
                SelectionAnimationCompleted -= onSelectionAnimationCompleted;
                utcs.TrySetResult();
            };
            SelectionAnimationCompleted += onSelectionAnimationCompleted;
            
            // If the hub is destroyed during the wait, the await throws and the activity load
            // below is never reached.
            await utcs.Task.AttachExternalCancellation(this.GetCancellationTokenOnDestroy());

            await _activityRemoteLoaderService.LoadAndStartActivity(hubBox.Cid, false);
            
            // Cleanup:
            Resources.UnloadUnusedAssets().ToUniTask().Forget();
        }

        /// <summary>
        /// Completes the wait begun in OnBoxClick. When no click is in progress there is no
        /// subscriber, and the call does nothing.
        /// </summary>
        public void SignalActivityStart()
        {
            SelectionAnimationCompleted?.Invoke();
        }

        public void SignalPauseBackgroundMusic()
        {
            // Pause and Resume keep the director's current time, so the music continues from where
            // it stopped.
            _backgroundMusicTimeline.Pause();
        }
        
        public void SignalResumeBackgroundMusic()
        {
            _backgroundMusicTimeline.Resume();
        }

        /// <summary>
        /// Awaits a director until its stopped event fires. A director with no asset returns at
        /// once, so sequences left unset are skipped. On cancellation the await throws
        /// OperationCanceledException, which reaches the catch in Start.
        /// </summary>
        private static async UniTask PlayTimelineAsync(PlayableDirector playableDirector, CancellationToken cancellationToken)
        {
            if (playableDirector.playableAsset == null)
            {
                return;
            }
            
            var utcs = new UniTaskCompletionSource();
            Action<PlayableDirector> onStopped = null;
            onStopped = _ =>
            {
                playableDirector.stopped -= onStopped;
                utcs.TrySetResult();
            };
            // The handler is subscribed before Play, so a stop raised during Play still completes
            // the wait.
            playableDirector.stopped += onStopped;
            
            playableDirector.Play();
            await utcs.Task.AttachExternalCancellation(cancellationToken);
        }

        
        /// <summary>
        /// OnBoxClick adds a one-shot handler to this field, and SignalActivityStart invokes it.
        /// </summary>
        private Action SelectionAnimationCompleted;
        
    }
}
