/*
 * Holds inspector-assigned references to a video player's frame, pause overlay and loading bar,
 * and to its pause, play, skip, replay and advance buttons. It exposes them read-only for other
 * code to wire up, and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.Videos
{
    public class VideoPlayerUI : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _frame;
        [SerializeField]
        private GameObject _pauseOverlay;
        [SerializeField]
        private Button _pauseButton;
        [SerializeField]
        private Button _pauseOverlayPlayButton;
        [SerializeField]
        private Button _skipButton;
        [SerializeField]
        private Slider _loadingBar;
        [SerializeField]
        private Button _replayButton;
        [SerializeField]
        private Button _advanceButton;

        public RectTransform Frame => _frame;
        public GameObject PauseOverlay => _pauseOverlay;
        public Button PauseButton => _pauseButton;
        public Button PauseOverlayPlayButton => _pauseOverlayPlayButton;
        public Button SkipButton => _skipButton;
        public Slider LoadingBar => _loadingBar;
        public Button ReplayButton => _replayButton;
        public Button AdvanceButton => _advanceButton;
    }
}
