/*
 * Holds scene object and audio references for the quiz and results screen, and hides the modal
 * pieces before any other code uses them. Other components read everything through the read-only
 * properties; nothing here changes a reference after load. Awake runs when the object loads and
 * puts the blank background, the speech bubble, the question bubble and the modal background into
 * a hidden starting state. It dereferences four of the serialized images, so those must be
 * assigned in the scene or Awake throws.
 */
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// This class exists to contain references that the generic results scene doesn't have the
    /// information to populate. Unity doesn't allow making circular ADDRESSABLE depenecies, so to allow
    /// this scene to optionally appear in any book, we set the reference in the build pipeline.
    /// </summary>
    public class QuizSharedReferences : MonoBehaviour
    {
        /// <summary>
        /// Getter-only properties, so consumers can read the assigned references but cannot replace
        /// them.
        /// </summary>
        public QuickNavButton QuickNavButton => _quickNavButton;
        public Image BlankBackground => _blankBackground;
        public Image ModalBackground => _modalBackground;
        public Image ModalSpeechBubble => _modalSpeechBubble;
        public Image ModalQuestionBubble => _modalQuestionBubble;
        public CanvasGroup TopUICanvasGroup => _topUICanvasGroup;
        public CanvasGroup ProgressBarCanvas => _progressBarCanvas;

        public Button MiracleButton => _miracleButton;
        public Button IDKButton => _idkButton;
        public Button SubmitButton => _submitButton;
        public Button ContinueButton => _continueButton;
        public Button QuestionButton => _questionButton;
        public Button MinimizeModalButton => _minimizeModalButton;
        
        public TextMeshProUGUI QuestionText => _questionText;

        public AssetReferenceT<AudioClip> YouFinishedTheBookNiceJob => _youFinishedTheBookNiceJob;
        public AssetReferenceT<AudioClip> NowLetsSeeWhatYouLearned => _nowLetsSeeWhatYouLearned;
        public AssetReferenceT<AudioClip> GreatJobAudio => _greatJobAudio;
        public AssetReferenceT<AudioClip> YouDidIt => _youDidIt;
        public AssetReferenceT<AudioClip> LetsLookBackToFindTheAnswer => _letsLookBackToFindTheAnswer;
        public AssetReferenceT<AudioClip> LetsReread => _letsReread;
        public AssetReferenceT<AudioClip> OpenSFX => _openSFX;
        public AssetReferenceT<AudioClip> CloseSFX => _closeSFX;
        public AssetReferenceT<AudioClip> CorrectAnswerSFX => _correctAnswerSFX;
        public AssetReferenceT<AudioClip> IncorrectAnswerSFX => _incorrectAnswerSFX;
        public AssetReferenceT<AudioClip> SelectionSFX => _selectionSFX;
        public AssetReferenceT<AudioClip> ClickSFX => _clickSFX;
        public AssetReferenceT<AudioClip> SlotInSFX => _slotInSFX;

        /// <summary>
        /// These UI fields are assigned in the serialized scene data rather than found at runtime;
        /// the class never looks any of them up itself.
        /// </summary>
        [Header("Populated at build time")]
        [SerializeField] private QuickNavButton _quickNavButton;
        [SerializeField] private Image _blankBackground;
        [SerializeField] private Image _modalBackground;
        [SerializeField] private Image _modalSpeechBubble;
        [SerializeField] private Image _modalQuestionBubble;
        [SerializeField] private CanvasGroup _progressBarCanvas;
        [SerializeField] private CanvasGroup _topUICanvasGroup;
        [SerializeField] private Button _miracleButton;
        [SerializeField] private Button _idkButton;
        [SerializeField] private Button _submitButton;
        [SerializeField] private Button _continueButton;
        [SerializeField] private Button _questionButton;
        [SerializeField] private Button _minimizeModalButton;
        [SerializeField] private TextMeshProUGUI _questionText;

        /// <summary>
        /// Addressable references are only keys; whoever plays a clip loads it, so an unassigned
        /// reference fails at the point of use and not here.
        /// </summary>
        [Header("Audio References")]
        [SerializeField] private AssetReferenceT<AudioClip> _youFinishedTheBookNiceJob;
        [SerializeField] private AssetReferenceT<AudioClip> _nowLetsSeeWhatYouLearned;
        [SerializeField] private AssetReferenceT<AudioClip> _greatJobAudio;
        [SerializeField] private AssetReferenceT<AudioClip> _youDidIt;
        [SerializeField] private AssetReferenceT<AudioClip> _letsLookBackToFindTheAnswer;
        [SerializeField] private AssetReferenceT<AudioClip> _letsReread;

        [SerializeField] private AssetReferenceT<AudioClip> _openSFX;
        [SerializeField] private AssetReferenceT<AudioClip> _closeSFX;
        [SerializeField] private AssetReferenceT<AudioClip> _correctAnswerSFX;
        [SerializeField] private AssetReferenceT<AudioClip> _incorrectAnswerSFX;
        [SerializeField] private AssetReferenceT<AudioClip> _selectionSFX;
        [SerializeField] private AssetReferenceT<AudioClip> _clickSFX;
        [SerializeField] private AssetReferenceT<AudioClip> _slotInSFX;

        /// <summary>
        /// Runs before any consumer can show the modal, so each piece starts hidden and later code
        /// brings it in from this state.
        /// </summary>
        private void Awake()
        {
            // The blank background keeps its raycast target, so it can still catch pointer input
            // while it is transparent.
            BlankBackground.SetAlpha(0);
            ModalSpeechBubble.SetAlpha(0);
            // The speech bubble is also scaled to zero, so showing it needs both an alpha change
            // and a scale-up.
            ModalSpeechBubble.transform.localScale = Vector3.zero;
            // With raycastTarget off, the hidden bubbles and modal background let clicks pass
            // through to the controls beneath them.
            ModalSpeechBubble.raycastTarget = false;
            
            ModalQuestionBubble.SetAlpha(0);
            ModalQuestionBubble.raycastTarget = false;
            
            ModalBackground.SetAlpha(0);
            ModalBackground.raycastTarget = false;
        }
    }
}
