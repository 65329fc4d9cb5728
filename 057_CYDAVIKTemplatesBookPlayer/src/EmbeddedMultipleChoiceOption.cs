using System;
using System.Collections.Generic;
using System.Threading;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// MonoBehaviour instance of an embedded multiple choice question option. It maintains a reference to its color swatch
    /// and a reference to its audio
    /// </summary>
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(CanvasGroup))]
    public class EmbeddedMultipleChoiceOption : MonoBehaviour
    {
        /// <summary>
        /// True, if this option is the question's correct answer.
        /// </summary>
        [SerializeField]
        private bool _isCorrectAnswer;

        /// <summary>
        /// The images used for defining this button's default color.
        /// </summary>
        [SerializeField]
        private List<Image> _defaultImages = new List<Image>();

        /// <summary>
        /// The images used for defining this button's selected color.
        /// </summary>
        [SerializeField]
        private List<Image> _selectedImages = new List<Image>();
        
        /// <summary>
        /// The images used for when this MCQ option is incorrect
        /// </summary>
        [SerializeField]
        private List<Image> _incorrectImages = new List<Image>();
        
        /// <summary>
        /// The images used for wheh this MCQ option is correct and the correct answer is revealed.
        /// </summary>
        [SerializeField]
        private List<Image> _correctImages = new List<Image>();
        
        /// <summary>
        /// Audio clip to represent this answer selection.
        /// </summary>
        [Header("Populated at build time"), SerializeField]
        private AssetReferenceT<AudioClip> _audioClip;

        /// <summary>
        /// Feedback audio clip played for this option.
        /// </summary>
        [SerializeField]
        private AssetReferenceT<AudioClip> _wafAudioClip;

        private const float _defaultFadeTime = 0.15f;
        private readonly Color _clear = new Color32(255, 255, 255, 0);
        private OnSelectedDelegate _onSelected;
        private ITemplatesAudioService _audioService;
        private Button _button;
        private CanvasGroup _canvasGroup;
        private Image _currentImage;
        private CancellationTokenSource _audioCancellationSource = new CancellationTokenSource();
        private bool _isInPlay;

        public bool IsCorrect => _isCorrectAnswer;
        
        /// <summary>
        /// Callback action for when the MCQ is selected.
        /// </summary>
        /// <param name="answerSelection"> The <see cref="EmbeddedMultipleChoiceOption"/> that was selected.</param>
        public delegate UniTask OnSelectedDelegate(EmbeddedMultipleChoiceOption answerSelection);

        /// <summary>
        /// Setup initial component data. Happens post component creation at build time.
        /// </summary>
        /// <param name="isCorrectAnswer"> True, if this <see cref="EmbeddedMultipleChoiceOption"/> is the correct option.</param>
        /// <param name="audioClipReference"> The <see cref="AudioClip"/> to use if this option is selected.</param>
        /// <param name="wafAudioClipReference"> The <see cref="AudioClip"/> to use if this option is selected, but it is incorrect.</param>
        /// <param name="additionalHighlights"> A List of <see cref="Image"/> that represent additional highlights to add to this option's list.</param>
        public void Setup(bool isCorrectAnswer, AssetReferenceT<AudioClip> audioClipReference, AssetReferenceT<AudioClip> wafAudioClipReference, List<EmbeddedMultipleChoiceOption> additionalHighlights)
        {
            _isCorrectAnswer = isCorrectAnswer;
            _audioClip = audioClipReference;
            _wafAudioClip = wafAudioClipReference;
            _button = GetComponent<Button>();
            foreach (EmbeddedMultipleChoiceOption highlight in additionalHighlights)
            {
                // Only the first image of each list on a highlight is moved, so every highlight
                // must have at least one image in each list.
                highlight._defaultImages[0].transform.SetParent(_button.transform, true);
                highlight._selectedImages[0].transform.SetParent(_button.transform, true);
                highlight._incorrectImages[0].transform.SetParent(_button.transform, true);
                highlight._correctImages[0].transform.SetParent(_button.transform, true);
                _defaultImages.Add(highlight._defaultImages[0]);
                _selectedImages.Add(highlight._selectedImages[0]);
                _incorrectImages.Add(highlight._incorrectImages[0]);
                _correctImages.Add(highlight._correctImages[0]);
                // DestroyImmediate is used because this runs at build time, where deferred Destroy
                // would not remove the merged highlight.
                DestroyImmediate(highlight.gameObject);
            }
        }

        /// <summary>
        /// Sets up the option. Should always be called post instantiation during runtime.
        /// </summary>
        /// <param name="audioService">An instance of the <see cref="ITemplatesAudioService"/> so that audio clips may be played.</param>
        /// <param name="onSelectedDelegate"> Callback action for when this option is selected.</param>
        public void Initialize(ITemplatesAudioService audioService, OnSelectedDelegate onSelectedDelegate)
        {
            _button = GetComponent<Button>();
            _button.interactable = true;
            // Removing earlier listeners makes repeated Initialize calls leave exactly one click
            // handler.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnButtonClick);
            _onSelected = onSelectedDelegate;
            _canvasGroup = GetComponent<CanvasGroup>();
            // Options start invisible and untappable until Reveal fades them in.
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _audioService = audioService;
        }

        public async UniTask Reveal(CancellationToken cancellationToken)
        {
            // Marks the option as in play so ToggleInteractivityIfInPlay affects it; TurnOff
            // clears the flag.
            _isInPlay = true;
            SetImage(_defaultImages, 0);
            _canvasGroup.DOFade(1, _defaultFadeTime);
            _canvasGroup.interactable = true;
            // The image and fade still apply when already cancelled; only the audio is skipped.
            if (!cancellationToken.IsCancellationRequested)
            {
                await _audioService.PlayAudioUntilDone(_audioClip, cancellationToken: cancellationToken);
            }
        }

        public void ShowHiddenColor(float fadeTime = _defaultFadeTime)
        {
            if (_isCorrectAnswer)
            {
                SetImage(_correctImages, fadeTime);
            }
            else
            {
                SetImage(_incorrectImages, fadeTime);
            }
        }

        /// <summary>
        /// Deselect the current option.
        /// </summary>
        public void Deselect()
        {
            SetImage(_defaultImages);
        }

        public async UniTask PlayWAF()
        {
            await _audioService.PlayAudioUntilDone(_wafAudioClip);
            // The option is hidden and taken out of play only after the feedback clip finishes.
            TurnOff();
        }
        
        /// <summary>
        /// Private method to flip this option's color swatch.
        /// </summary>
        /// <param name="selectedImages"> List of <see cref="Image"/> that reflect the option's chosen color state.</param>
        /// <param name="fadeTime"> Time in seconds to transition between selected and default images.</param>
        private void SetImage(List<Image> selectedImages, float fadeTime = _defaultFadeTime)
        {
            foreach (Image image in selectedImages)
            {
                if (image != _currentImage)
                {
                    // An image is reset to transparent only when it differs from the last one set,
                    // so setting the same image again fades without flicker.
                    image.SetAlpha(0);
                    _currentImage = image;
                }
                // Moving each image to last sibling draws it above the other state images.
                image.transform.SetAsLastSibling();
                image.DOFade(1, fadeTime);
            }
        }

        /// <summary>
        /// Hides this option, disables its interactions and takes it out of play.
        /// </summary>
        private void TurnOff()
        {
            ToggleInteractivityIfInPlay(false, false);
            _isInPlay = false;
        }

        /// <summary>
        /// Interrupts audio playback.
        /// </summary>
        public void Interrupt()
        {
            // Cancels only the source made by the latest click; a new source replaces it on every
            // click.
            _audioCancellationSource.Cancel();
        }

        /// <summary>
        /// Callback to be fired when the button component is clicked.
        /// </summary>
        private async void OnButtonClick()
        {
            // The selection callback runs before the audio starts and its returned UniTask is not
            // awaited.
            _onSelected(this);
            _audioCancellationSource = new CancellationTokenSource();
            _button.interactable = false;
            // The audio task is not awaited, so interactable goes false and back to true in the
            // same frame.
            _audioService.PlayAudioUntilDone(_audioClip, cancellationToken: _audioCancellationSource.Token);
            _button.interactable = true;
            SetImage(_selectedImages);
        }

        public void ToggleInteractivityIfInPlay(bool isInteractable, bool visible)
        {
            // Options not yet revealed or already turned off ignore interactivity and visibility
            // changes.
            if (_isInPlay)
            {
                _canvasGroup.interactable = isInteractable;
                _canvasGroup.blocksRaycasts = isInteractable;
                _canvasGroup.DOFade(visible ? 1 : 0, _defaultFadeTime);
            }
        }
    }
}
