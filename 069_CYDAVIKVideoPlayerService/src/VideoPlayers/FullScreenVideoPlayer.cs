using CYDAVIK.VideoPlayerService.Data;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.VideoPlayerService.VideoPlayers
{
    /// <summary>
    /// <inheritdoc />
    /// <br />
    /// This type of Video player takes up the entire screen. It's for pre-rolls, key unlocks, etc. and should take up the whole screen.
    /// </summary>
    internal class FullScreenVideoPlayer : VideoPlayerBase
    {
        #region Private Variables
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
        /// <inheritdoc />
        /// <br />
        /// Used to move on to the next part of the ad
        /// </summary>
        [SerializeField]
        private Button _skipButton;

        /// <summary>
        /// The camera rendering this player, added to the base camera's stack
        /// </summary>
        [SerializeField]
        private Camera _camera;

        /// <summary>
        /// This is created lazily in Setup and used in OnDestroy; if Setup never ran it is still
        /// null there.
        /// </summary>
        private BaseCameraHelper _baseCameraHelper;

        private const float _animationTime = 0.5f;
        /// <summary>
        /// A Y scale of 0 collapses the player vertically, so the toggle animation grows or shrinks
        /// it vertically.
        /// </summary>
        private readonly Vector3 _offScale = new(1, 0, 1);
        private readonly Vector3 _onScale = new(1, 1, 1);
        #endregion // Private Variables

        #region Public Methods
        /// <summary>
        /// <inheritdoc />
        /// <br /> 
        /// Scales the fullscreen player in/out depending on how you pass it the boolean
        /// </summary>
        public async override UniTask FullScreenToggle(bool showFullScreen)
        {
            // Any toggle after the player is disposed is rejected before the object is touched.
            CheckIfDisposed();

            if (_videoPlayerSettings.ShouldAnimateOnToggle)
            {
                // Make game object active on way to off on so that we can see animation
                gameObject.SetActive(true);

                // async animation
                Vector3 newScale = showFullScreen ? _onScale : _offScale;
                // This waits the full 0.5 seconds, so the object is only deactivated after a
                // shrink has finished.
                await transform.DOScale(newScale, _animationTime).AsyncWaitForCompletion();
            }

            // disable at end of animation if on to off
            gameObject.SetActive(showFullScreen);
        }
        #endregion // Public Methods

        #region Protected Methods
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void ShowBufferImpl(bool show)
        {
            _bufferOverlay.SetActive(show);
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        internal override void Setup(VideoPlayerSettings videoPlayerSettings)
        {
            base.Setup(videoPlayerSettings);

            // sets the video player to be in the desired state
            gameObject.SetActive(videoPlayerSettings.FullScreenOnCreation);
            // This registers _camera once per instance; repeated Setup calls do not create a
            // second helper.
            SetupBaseCameraHelper();
            // Runs after SetActive so the starting scale matches whether the player begins
            // visible.
            SetupInitialScale();

            _skipButton.gameObject.SetActive(videoPlayerSettings.HasSkipButton);
            // Interactivity is set before the listeners are wired, so no handler runs against
            // stale button state.
            SetInteractivity();
            _pauseOverlay.gameObject.SetActive(videoPlayerSettings.CanPauseByTapping);
            SetupPrivateCallbacks();
        }

        /// <summary>
        /// Sets the base camera helper if the field is null
        /// </summary>
        private void SetupBaseCameraHelper()
        {
            if(_baseCameraHelper == null)
            {
                // Building the helper searches the scene for the Base camera, so one must exist
                // when Setup runs.
                _baseCameraHelper = new();
                // This stacks the player's own camera on the Base camera so it renders over the
                // game view.
                _baseCameraHelper.AddCameraToCameraStack(_camera);
            }        
        }

        /// <summary>
        /// Setups the initial function of the scale on the power player. Accounts for animating
        /// by setting its current scale to half of it
        /// </summary>
        private void SetupInitialScale()
        {
            // No need to animate if already full scrn, or no animations
            if(_videoPlayerSettings.FullScreenOnCreation || !_videoPlayerSettings.ShouldAnimateOnToggle)
            {
                // Starting at full scale avoids a player that is visible but squashed to a Y scale
                // of 0.
                transform.localScale = _onScale;
                return;
            }

            // if in embedded mode animate on
            transform.localScale = _offScale;
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override void PauseVideoPlayer()
        {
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
            // The camera is taken out of the stack before teardown so the Base camera does not
            // keep a destroyed camera.
            _baseCameraHelper.RemoveCameraFromCameraStack(_camera);
            CleanPrivateCallbacks();
        }

        /// <summary>
        /// Sets button interactivity
        /// </summary>
        protected override void SetInteractivity()
        {
            _pauseButton.interactable = _pauseOverlay.interactable = Interactable && _videoPlayerSettings.CanPauseByTapping;
            _skipButton.interactable = Interactable && _videoPlayerSettings.HasSkipButton;
        }
        #endregion // Protected Methods
    }
}
