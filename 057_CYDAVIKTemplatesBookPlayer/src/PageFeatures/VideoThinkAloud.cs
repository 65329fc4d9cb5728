/*
 * Plays an end-of-page video in an embedded player. StartTask dims and blocks the page with a
 * background panel, scales the panel in, resolves _videoPath to a URL through the shared
 * BookSettings, then creates a full-screen player and registers completion and skip callbacks.
 * Each callback fades the panel out, scales it down, restores the Normal snapshot, logs a complete
 * or cancel event, disposes the player and ends the task. Errors during start are logged and sent
 * through the skip path, so the page still ends.
 */
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesBookPlayer.Analytics;
using CYDAVIK.TemplatesBookPlayer.Data;
using CYDAVIK.VideoPlayerService.Factories;
using CYDAVIK.VideoPlayerService.VideoPlayers;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class VideoThinkAloud : EndOfPageFeature
    {
        AudioService.AudioService _audioService;
        BookSettingsContainer _bookSettingsContainer;
        BookAnalyticsService _bookAnalyticsService;
        VideoPlayerFactory _videoPlayerFactory;
        protected override bool CanRepeat => true;

        private const float _scaleSpeed = 0.7f;
        /// <summary>
        /// The alpha the background panel fades to while the video plays; the handlers fade it back
        /// to 0.
        /// </summary>
        private float _dimmingAlpha = 0.6f;

        [SerializeField] Button _pauseResumeButton;
        [SerializeField] Button _skipButton;
        [SerializeField] Button _restartButton;

        [SerializeField] Image _backgroundPanel;
        [SerializeField] Image _playButtonImage;
        [SerializeField] GameObject _thinkAloud;
        [SerializeField] VideoPlayer _videoPlayer;


        [Header("Filled at Build Time")]
        [SerializeField] string _videoPath;

        /// <summary>
        /// Set in StartTask and cleared right after disposal in either handler.
        /// </summary>
        IVideoPlayer _embeddedVideoPlayer;
        private const float _backgroundMusicFadeTime = 0.5f;

        [Inject]
        void InjectDependencies(AudioService.AudioService audioService,
                                BookSettingsContainer bookSettingsContainer,
                                BookAnalyticsService bookAnalyticsService,
                                VideoPlayerFactory videoPlayerFactory)
        {
            _audioService = audioService;
            _bookSettingsContainer = bookSettingsContainer;
            _bookAnalyticsService = bookAnalyticsService;
            _videoPlayerFactory = videoPlayerFactory;
        }

        public override UniTask Initialize()
        {
            base.Initialize();

            // The buttons, the play image and the scene VideoPlayer all start inactive; playback
            // goes through the embedded player created later.
            _pauseResumeButton.gameObject.SetActive(false);
            _skipButton.gameObject.SetActive(false);
            _restartButton.gameObject.SetActive(false);
            _playButtonImage.gameObject.SetActive(false);
            _videoPlayer.gameObject.SetActive(false);

            _thinkAloud.transform.localScale = Vector3.zero;
            Hide(false);

            // The panel stays transparent and lets clicks through until StartTask dims the page.
            _backgroundPanel.SetAlpha(0);
            _backgroundPanel.raycastTarget = false;

            return UniTask.CompletedTask;
        }

        public override async UniTask StartTask()
        {
            try
            {
                // Read before base.StartTask runs, so the skip button reflects whether the page
                // was completed on entry.
                bool canSkip = _hasCompletedPage;

                ToggleInteractivity(false);
                await base.StartTask();

                _audioService.TransitionToSnapshot(Snapshots.UISpoken, _backgroundMusicFadeTime);

                _backgroundPanel.DOFade(_dimmingAlpha, _scaleSpeed);
                // Blocks taps from reaching the page underneath while it is dimmed.
                _backgroundPanel.raycastTarget = true;

                // Waits for the 0.7 s scale-in; the dim fade above runs alongside it without being
                // awaited.
                await _thinkAloud.transform.DOScale(1, _scaleSpeed).AsyncWaitForCompletion().AsUniTask();

                var newPath = _bookSettingsContainer.BookSettings.GetVideoURL(_videoPath);
                Debug.LogFormat("loading in video <color=lime>{0}</color>", newPath);

                var embeddedVideoPlayerSettings = new CYDAVIK.VideoPlayerService.Data.VideoPlayerSettings()
                {
                    CanPauseByTapping = true,
                    HasSkipButton = canSkip,
                    PlayOnVideoSet = true,
                    ShouldAnimateOnToggle = true,
                    FullScreenOnCreation = true,
                };
                // Found by name; if no object is called SpriteMask, Find returns null, the
                // GetComponent call throws, and the catch takes the skip path.
                var spriteMask = GameObject.Find("SpriteMask").GetComponent<RectTransform>();
                _embeddedVideoPlayer = await _videoPlayerFactory.CreateEmbeddedVideoPlayer(embeddedVideoPlayerSettings, spriteMask);
                _embeddedVideoPlayer.SetVideoUrl(newPath);

                // Both handlers do the same teardown and differ only in the analytics event they
                // send.
                _embeddedVideoPlayer.AddOnCompletedCallback(OnVideoCompleted);
                _embeddedVideoPlayer.AddOnSkippedCallback(OnClickSkipButton);

                // track the video start
                _bookAnalyticsService.VideoStart(_videoPath, _videoPath, newPath, Convert.ToInt32(_videoPlayer.length));
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to load Video Think Aloud Video {e}", this);
                // The argument is null because the handler ignores it; since the handler is async
                // void, StartTask returns before the teardown finishes.
                OnClickSkipButton(null);
            }
        }

        /// <summary>
        /// Its awaits continue after the caller returns, so exceptions thrown here do not reach the
        /// caller.
        /// </summary>
        private async void OnClickSkipButton(IVideoPlayer videoPlayer)
        {
            _backgroundPanel.DOFade(0, _scaleSpeed);
            _backgroundPanel.raycastTarget = false;

            await _thinkAloud.transform.DOScale(0, _scaleSpeed).AsyncWaitForCompletion();
            _audioService.TransitionToSnapshot(Snapshots.Normal, _backgroundMusicFadeTime);

            // track the video cancel
            _bookAnalyticsService.VideoCancel(0);

            // Null-conditional because this path also runs from the catch, where the player may
            // not exist.
            _embeddedVideoPlayer?.Dispose();
            _embeddedVideoPlayer = null;

            await EndTask();
        }

        /// <summary>
        /// Same teardown as the skip handler, except that it logs completion.
        /// </summary>
        private async void OnVideoCompleted(IVideoPlayer videoPlayer)
        {
            _backgroundPanel.DOFade(0, _scaleSpeed);
            _backgroundPanel.raycastTarget = false;

            await _thinkAloud.transform.DOScale(0, _scaleSpeed).AsyncWaitForCompletion();
            _audioService.TransitionToSnapshot(Snapshots.Normal, _backgroundMusicFadeTime);

            // track the video complete
            _bookAnalyticsService.VideoComplete();

            _embeddedVideoPlayer?.Dispose();
            _embeddedVideoPlayer = null;

            await EndTask();
        }

        public override void Pause()
        {
            // Skips the player when it is missing or already disposed; the base Pause runs either
            // way.
            if (_embeddedVideoPlayer != null && !_embeddedVideoPlayer.Disposed)
            {
                _embeddedVideoPlayer.Pause();
            }

            base.Pause();
        }

        public override void Resume()
        {
            if (_embeddedVideoPlayer != null && !_embeddedVideoPlayer.Disposed)
            {
                // Resuming is done by calling Play on the embedded player.
                _embeddedVideoPlayer.Play();
            }

            base.Resume();
        }
    }
}
