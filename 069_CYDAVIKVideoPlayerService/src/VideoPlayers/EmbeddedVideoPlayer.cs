using CYDAVIK.VideoPlayerService.Data;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.VideoPlayerService.VideoPlayers
{
    /// <summary>
    /// <inheritdoc />
    /// <br />
    /// Used when you want to playback a video **OVER** the actual game. 
    /// <br />
    /// I.e: The video is played inside your Canvas, and looks the exact same as normal game objects.
    /// </summary>
    internal class EmbeddedVideoPlayer : VideoPlayerBase
    {
        /// <summary>
        /// Used to pause the player in the case its a black screen
        /// </summary>
        [SerializeField]
        private Button _pauseButton;

        /// <summary>
        /// Used to pause the player if it is not a black screen
        /// </summary>
        [SerializeField]
        private Button _pauseOverlay;

        /// <summary>
        /// Prefab that displays the buffering indicator
        /// </summary>
        [SerializeField]
        private GameObject _bufferOverlay;

        /// <summary>
        /// <inheritdoc/>
        /// <br />
        /// Used to move on to the next part of the ad
        /// </summary>
        [SerializeField]
        private Button _skipButton;

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void ShowBufferImpl(bool show)
        { 
            // The overlay holds the spinner the factory creates under BufferSpinnerBase, so this
            // shows or hides that spinner.
            _bufferOverlay.SetActive(show);
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        internal override void Setup(VideoPlayerSettings videoPlayerSettings) 
        { 
            // The base setup runs first so _videoPlayerSettings is stored before SetInteractivity
            // reads it.
            base.Setup(videoPlayerSettings);

            _skipButton.gameObject.SetActive(videoPlayerSettings.HasSkipButton);
            // The pause overlay starts visible only when tap-to-pause is enabled; after that,
            // pausing and playing toggle it.
            _pauseOverlay.gameObject.SetActive(videoPlayerSettings.CanPauseByTapping);

            SetInteractivity();
            // Listeners are added on every Setup call, so calling Setup twice on one instance
            // would fire each handler twice.
            SetupPrivateCallbacks();
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
         protected override void PauseVideoPlayer()
        {
            // The overlay is shown before pausing so that the next tap on it resumes playback
            // through PlayVideoPlayer.
            _pauseOverlay.gameObject.SetActive(true);
            base.PauseVideoPlayer();
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void OnPlay()
        {
            _pauseOverlay.gameObject.SetActive(false);
        }

        /// <summary>
        /// Setups button listeners for pausing/skipping
        /// </summary>
        private void SetupPrivateCallbacks()
        {
            _pauseButton.onClick.AddListener(PauseVideoPlayer);
            // The overlay resumes play, while the pause button pauses; the two buttons form a
            // toggle.
            _pauseOverlay.onClick.AddListener(PlayVideoPlayer);
            _skipButton.onClick.AddListener(OnSkipButtonPressed);
        }

        /// <summary>
        /// Removes button listeners for pausing/skipping
        /// </summary>
        private void CleanPrivateCallbacks()
        {
            _pauseButton.onClick.RemoveListener(PauseVideoPlayer);
            _pauseOverlay.onClick.RemoveListener(PlayVideoPlayer);
            _skipButton.onClick.RemoveListener(OnSkipButtonPressed);
        }

        /// <summary>
        /// Mono behaviour method to call on destruction
        /// </summary>
        private void OnDestroy()
        {
            // Removing the listeners on destroy keeps the buttons from calling into a player that
            // no longer exists.
            CleanPrivateCallbacks();
        }

        /// <summary>
        /// Sets button interactivity
        /// </summary>
        protected override void SetInteractivity()
        {
            // Both pause buttons are interactable only while the player is interactable and
            // tap-to-pause is enabled.
            _pauseButton.interactable = _pauseOverlay.interactable = (Interactable && _videoPlayerSettings.CanPauseByTapping);
            _skipButton.interactable = (Interactable && _videoPlayerSettings.HasSkipButton);
        }
    }
}
