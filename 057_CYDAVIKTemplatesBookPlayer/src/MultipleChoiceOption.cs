/*
 * One answer button in a multiple-choice question. It stacks default, selected, incorrect and
 * correct images and fades the current one to full alpha on top of the others. It plays its own
 * clip when clicked or presented and reports clicks through the delegate given in Initialize,
 * which must run first because it sets the audio service, callback and starting image. After
 * TurnOff, _isInPlay is false and ToggleInteractivityIfInPlay ignores later calls.
 */
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(CanvasGroup))]
    public class MultipleChoiceOption : MonoBehaviour
    {
        /// <summary>
        /// ShowHiddenColor uses this flag to choose the correct or incorrect image.
        /// </summary>
        [SerializeField]
#pragma warning disable IDE0044
        private bool _isCorrectAnswer;

        [SerializeField]
#pragma warning disable IDE0044
        private TMPro.TextMeshProUGUI _text;

        [SerializeField]
        private RectTransform _topImageContainer;

        [SerializeField]
#pragma warning disable IDE0044
        private RectTransform _leftImageContainer;

        [SerializeField]
        private Button _button;

        [SerializeField]
#pragma warning disable IDE0044
        private CanvasGroup _canvasGroup;

        [SerializeField]
#pragma warning disable IDE0044
        private Image _defaultImage;

        [SerializeField]
#pragma warning disable IDE0044
        private Image _selectedImage;

        [SerializeField]
#pragma warning disable IDE0044
        private Image _incorrectImage;

        [SerializeField]
#pragma warning disable IDE0044
        private Image _correctImage;
        
        [Header("Populated at build time")]
        [SerializeField]
#pragma warning disable IDE0044
        private AssetReferenceT<AudioClip> _audioClip;

        [SerializeField]
        private AssetReferenceT<AudioClip> _wafAudioClip;

        /// <summary>
        /// Set by Initialize and called at the start of every click, before this option's audio.
        /// </summary>
        private OnSelectedDelegate _onSelected;
        private ITemplatesAudioService _audioService;

#pragma warning disable IDE0044
        /// <summary>
        /// Only TurnOff clears this, after which interactivity and visibility stay as they are.
        /// </summary>
        private bool _isInPlay = true;
        /// <summary>
        /// Images start at this alpha-0 white, and SetImage fades the current one back to alpha 1.
        /// </summary>
        private readonly Color _clear = new Color32(255, 255, 255, 0); //transparent white. Used to fade colors.
        private Image _currentImage;
        /// <summary>
        /// A new source is made on each click, so Interrupt cancels only the most recent click's
        /// audio.
        /// </summary>
        private CancellationTokenSource _audioCancellationSource = new CancellationTokenSource();
        private const float _defaultFadeTime = 0.15f;

        public Button Button => _button;
        public bool IsCorrect => _isCorrectAnswer;
        public bool IsInPlay => _isInPlay;

        public void Initialize(ITemplatesAudioService audioService, OnSelectedDelegate onSelectedDelegate)
        {
            _button.interactable = true;
            // Removing listeners first keeps repeated Initialize calls from stacking click
            // handlers.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnButtonClick);
            _onSelected = onSelectedDelegate;
            _audioService = audioService;

            _currentImage = _defaultImage;

            _selectedImage.color = _clear;
            _correctImage.color = _clear;
            _incorrectImage.color = _clear;

            _defaultImage.color = Color.white;

            // A fade time of 0 makes the default image opaque at once.
            SetImage(_defaultImage, 0.0f);
            // The option starts visible but not clickable.
            ToggleInteractivityIfInPlay(false, true, _defaultFadeTime);
        }

        public async UniTask Present(CancellationToken cancellationToken)
        {
            SetImage(_selectedImage, _defaultFadeTime);

            // Scales to 1.1 while the clip plays and back to 1.0 after it; the tweens themselves
            // are not awaited.
            transform.DOScale(Vector3.one * 1.1f, 0.25f).SetEase(Ease.OutBack);
            await _audioService.PlayAudioUntilDone(_audioClip, MixerGroupNames.FX, cancellationToken: cancellationToken);
            transform.DOScale(Vector3.one * 1.0f, 0.25f).SetEase(Ease.OutBack);

            SetImage(_defaultImage, _defaultFadeTime);
        }

        public async UniTask TurnOff()
        {
            // Fades out over 0.5 s while still in play, then clears the flag so later toggles are
            // ignored.
            await ToggleInteractivityIfInPlay(false, false, 0.5f);
            _isInPlay = false;
        }

        public void Interrupt()
        {
            _audioCancellationSource.Cancel();
        }

        private async void OnButtonClick()
        {
            // The callback runs before the token is replaced, so an Interrupt triggered from it
            // cancels the previous source, not this click's audio.
            _onSelected(this);

            _audioCancellationSource = new CancellationTokenSource();
            SetImage(_selectedImage, _defaultFadeTime);

            _button.interactable = false;
            // Uses the fresh token, so a later Interrupt stops this clip.
            _audioService.PlayAudioUntilDone(_audioClip, MixerGroupNames.FX, cancellationToken: _audioCancellationSource.Token);
            _button.interactable = true;
        }

        public async UniTask ToggleInteractivityIfInPlay(bool isInteractable, bool isVisible = true, float fadeTime = _defaultFadeTime)
        {
            if (_isInPlay)
            {
                _button.interactable = isInteractable;

                // isVisible maps to alpha 1 or 0, and the call completes only when the DOTween
                // fade does.
                await _canvasGroup.DOFade(isVisible ? 1.0f : 0.0f, fadeTime).AsyncWaitForCompletion();
            }
        }

        private void SetImage(Image selectedImage, float fadeTime = _defaultFadeTime)
        {
            // Switching images resets the new one to alpha 0 so it fades in from transparent.
            // Passing the current image again only refades it to 1.
            if (selectedImage != _currentImage)
            {
                _currentImage = selectedImage;
                _currentImage.SetAlpha(0.0f);
            }

            //Make sure the selected image is at the top.
            selectedImage.transform.SetAsLastSibling();
            // The previous image is not faded out; the new one covers it through sibling order.
            selectedImage.DOFade(1.0f, fadeTime);
        }

        public void ShowHiddenColor(float fadeTime = _defaultFadeTime)
        {
            if (_isCorrectAnswer)
            {
                SetImage(_correctImage, fadeTime);
            }
            else
            {
                SetImage(_incorrectImage, fadeTime);
            }
        }

        public void Deselect()
        {
            SetImage(_defaultImage, _defaultFadeTime);
        }

        public async UniTask PlayWAF()
        {
            await _audioService.PlayAudioUntilDone(_wafAudioClip, MixerGroupNames.FX);
        }

        /// <summary>
        /// The callback returns a UniTask, so handlers can do asynchronous work.
        /// </summary>
        public delegate UniTask OnSelectedDelegate(MultipleChoiceOption answerSelection);
    }
}
