/*
 * Wraps a full-screen video player configured from the round's VideoSettings. OnInit creates the
 * player through the factory, keeps it hidden and non-interactive, and hooks its completed and
 * skipped callbacks. OnStartRound shows the player, loads the URL and plays only when
 * PlayOnRoundStart is set. Completion, skipping and load failure each disable interaction and pass
 * on to subscribers held in three Action fields managed by the Add/Remove methods. Analytics get a
 * start event on auto-play, a complete event, and a cancel event with reason "player_skip".
 * OnDeinit detaches, pauses, disposes and nulls the player, so no other method may run afterwards.
 */
using CYDAVIK.MasteryAnalyticsService.Video;
using CYDAVIK.TemplateReadingVideoPlayer.Data;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.VideoPlayerService.Data;
using CYDAVIK.VideoPlayerService.Factories;
using CYDAVIK.VideoPlayerService.VideoPlayers;
using Cysharp.Threading.Tasks;
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplateReadingVideoPlayer.Widgets.VideoPlayer
{
    public class FullScreenVideoPlayerWidgetController : WorkspaceController<VideoSettings>
    {
        [SerializeField]
        private Canvas _backdropCanvas = null;

        private IVideoPlayer _videoPlayer = null;
        private VideoPlayerFactory _videoPlayerFactory = null;

        /// <summary>
        /// Subscribers for finish, skip and load failure. Each stays null while nobody is
        /// subscribed, hence the ?.Invoke calls.
        /// </summary>
        private Action OnComplete;
        private Action OnSkipped;
        private Action OnVideoLoadError;
        private IVideoAnalyticsService _videoAnalyticsService = null;

        /// <summary>
        /// Reason sent with the cancel analytics event when the user skips.
        /// </summary>
        private const string _videoSkipCancelReason = "player_skip";

        [Inject]
        private void InjectDependencies(VideoPlayerFactory videoPlayerFactory, IVideoAnalyticsService videoAnalyticsService)
        {
            _videoPlayerFactory = videoPlayerFactory;
            _videoAnalyticsService = videoAnalyticsService;
        }

        protected override async UniTask OnInit()
        {
            await CreateVideoPlayer();

            // The player starts hidden and not interactive. It becomes interactive only after
            // SetVideoUrl loads the URL.
            _videoPlayer.Interactable = false;
            _videoPlayer.FullScreenToggle(false);

            AddCallbacksToVideoPlayer();
        }

        public async Task OnStartRound()
        {
            _videoPlayer.FullScreenToggle(true);
            await SetVideoUrl();

            // With PlayOnRoundStart false, the video is loaded and shown but not started here.
            if (Data.PlayOnRoundStart)
            {
                // The file name without extension names the event, e.g. "lesson3.mp4" gives
                // "lesson3". The player gives no duration before playing, so 0 is sent.
                string eventName = Path.GetFileNameWithoutExtension(Data.VideoUrl);
                _videoAnalyticsService.DispatchVideoStartAnalyticsEvent(eventName, eventName, Data.VideoUrl, 0);

                _videoPlayer.Play();
            }
        }

        public void OnEndRound()
        {
            _videoPlayer.FullScreenToggle(false);
        }

        /// <summary>
        /// A video round has no answer to check, so input is always valid and correct.
        /// </summary>
        public override bool IsInputValid()
        {
            return true;
        }

        public override bool IsCorrect()
        {
            return true;
        }

        public void SetWidgetCamera(Camera widgetCamera)
        {
            _backdropCanvas.worldCamera = widgetCamera;
        }

        private async UniTask CreateVideoPlayer()
        {
            // Settings are built from Data, and the player is parented under this widget's
            // transform.
            _videoPlayer = await _videoPlayerFactory.CreateFullScreenVideoPlayer(SetupPlayerSettings(), transform);
        }

        /// <summary>
        /// PlayOnVideoSet is false so loading the URL is kept apart from playback, which
        /// OnStartRound starts with Play.
        /// </summary>
        private VideoPlayerSettings SetupPlayerSettings()
        {
            return new VideoPlayerSettings
            {
                HasSkipButton = Data.HasSkipButton,
                CanPauseByTapping = Data.CanTapToPause,
                PlayOnVideoSet = false
            };
        }

        private void AddCallbacksToVideoPlayer()
        {
            _videoPlayer.AddOnCompletedCallback(OnVideoComplete);
            _videoPlayer.AddOnSkippedCallback(OnVideoSkipped);
        }

        private void RemoveCallbacksToVideoPlayer()
        {
            _videoPlayer.RemoveOnCompletedCallback(OnVideoComplete);
            _videoPlayer.RemoveOnSkippedCallback(OnVideoSkipped);
        }

        /// <summary>
        /// Detaches callbacks first, then pauses and disposes. After the field is nulled,
        /// OnStartRound or OnEndRound would throw NullReferenceException.
        /// </summary>
        private void CleanUpVideoPlayer()
        {
            RemoveCallbacksToVideoPlayer();
            _videoPlayer.Pause();
            _videoPlayer.Dispose();
            _videoPlayer = null;
        }

        protected override async UniTask OnDeinit()
        {
            CleanUpVideoPlayer();
        }

        private async Task SetVideoUrl()
        {
            // A throwing load is logged, leaves the player non-interactive and raises
            // OnVideoLoadError instead of propagating, so OnStartRound carries on.
            try
            {
                await _videoPlayer.SetVideoUrl(Data.VideoUrl);

                _videoPlayer.Interactable = true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);

                _videoPlayer.Interactable = false;
                OnVideoLoadError?.Invoke();
            }
        }

        /// <summary>
        /// The passed player is ignored and the stored one is changed. Interaction is turned off
        /// before analytics and subscribers run.
        /// </summary>
        private void OnVideoComplete(IVideoPlayer videoPlayer)
        {
            _videoPlayer.Interactable = false;
            _videoAnalyticsService.DispatchVideoCompleteEvent();

            OnComplete?.Invoke();
        }

        private void OnVideoSkipped(IVideoPlayer videoPlayer)
        {
            _videoPlayer.Interactable = false;
            // The skip is recorded as a cancel with 0 as its first argument and the "player_skip"
            // reason.
            _videoAnalyticsService.DispatchVideoCancelEvent(0, _videoSkipCancelReason);

            OnSkipped?.Invoke();
        }

        /// <summary>
        /// Removing before adding stops a handler being registered twice, so two Add calls with the
        /// same handler still give one invocation, and null is ignored. The skip and load-error
        /// pairs follow the same rule.
        /// </summary>
        public void AddCompleteCallback(Action callback)
        {
            if (callback != null)
            {
                OnComplete -= callback;
                OnComplete += callback;
            }
        }

        /// <summary>
        /// Removing a handler that was never added leaves the delegate unchanged.
        /// </summary>
        public void RemoveCompleteCallback(Action callback)
        {
            if (callback != null)
            {
                OnComplete -= callback;
            }
        }

        public void AddSkippedCallback(Action callback)
        {
            if (callback != null)
            {
                OnSkipped -= callback;
                OnSkipped += callback;
            }
        }

        public void RemoveSkippedCallback(Action callback)
        {
            if (callback != null)
            {
                OnSkipped -= callback;
            }
        }

        public void AddVideoLoadErrorCallback(Action callback)
        {
            if (callback != null)
            {
                OnVideoLoadError -= callback;
                OnVideoLoadError += callback;
            }
        }

        public void RemoveVideoLoadErrorCallback(Action callback)
        {
            if (callback != null)
            {
                OnVideoLoadError -= callback;
            }
        }
    }
}
