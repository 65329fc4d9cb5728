/*
 * A clickable, draggable answer card. A Build overload stores data and hides the card. Initialize
 * shows it, caches components, wires the click and the owner's delegates, and leaves it
 * non-interactive until ToggleInteractivityIfInPlay enables it. A click reports selection and
 * plays the card's clip. A drag follows the pointer, and on release the owner decides whether it
 * hit the target: the card then either reports itself submitted and locks, or tweens back to its
 * saved bank position. SetImage switches the visible state by fading an image in on top.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine.AddressableAssets;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// Initialize reads both components with GetComponent, so they must be present.
    /// </summary>
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(CanvasGroup))]
    public class TopicAndRetellOption : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Set by whichever Build overload runs; LockIn grows only topic cards.
        /// </summary>
        [SerializeField] private bool _isTopic;
        /// <summary>
        /// State images stacked in the card; SetImage fades one in above the others.
        /// </summary>
        [SerializeField] private Image _defaultImage;
        [SerializeField] private Image _selectedImage;
        [SerializeField] private Image _incorrectImage;
        [SerializeField] private Image _correctImage;
        [SerializeField] private Image _lockedImage;
        [SerializeField] private TextMeshProUGUI _text;

        [Header("Populated at build time")] 
        [SerializeField] private bool _isCorrectAnswer; 
        [SerializeField] private AssetReferenceT<AudioClip> _audioClip;
        [SerializeField] private AssetReferenceT<AudioClip> _wafAudioClip;
        
        /// <summary>
        /// Replaces the text when a topic card is locked in, unless empty.
        /// </summary>
        [SerializeField] private string _capitalizedText;

        private readonly UnityEngine.Color _clear = new UnityEngine.Color32(255, 255, 255, 0);
        
        private const float _defaultFadeTime = 0.25f;
        private const float _dragScaleMultiplier = 1.1f;
        
        /// <summary>
        /// Gates OnBeginDrag; set only through ToggleInteractivityIfInPlay.
        /// </summary>
        private bool _isDraggable = false;
        private bool _isDragging = false;
        /// <summary>
        /// Set once the card lands on the target; nothing in this class resets it, so OnDrag and
        /// OnEndDrag then do nothing.
        /// </summary>
        private bool _isSubmitted = false;

        private OnSelectedDelegate _onSelected;
        private ITemplatesAudioService _audioService;

        private Button _button;
        private CanvasGroup _canvasGroup;
        private RectTransform _rectTransform;
        private Image _currentImage;

        public bool IsCorrect => _isCorrectAnswer;

        /// <summary>
        /// True from Initialize until TurnOff; while false, interactivity changes are ignored.
        /// </summary>
        private bool _isInPlay;
        public bool IsInPlay => _isInPlay;

        /// <summary>
        /// Replaced on every click so an earlier Interrupt cannot cancel new audio.
        /// </summary>
        private CancellationTokenSource _audioCancellationSource = new CancellationTokenSource();

        /// <summary>
        /// Local position a missed drop returns to; zero until SaveListingPosition runs.
        /// </summary>
        private Vector3 _answerBankPosition = Vector3.zero;

        private Tweener _returnToAnswerBankTween;
        private Tweener _scaleTween;

        private System.Action<TopicAndRetellOption> _onSubmitAnswer;
        private DidDropOnTargetDropzoneDelegate _didDropOnTargetDropzone;
        
        private readonly Vector2 _topicFullSize = new Vector2(924, 148);

        /// <summary>
        /// Topic overload, which also stores the WAF clip and capitalized text; the card stays
        /// hidden until Initialize.
        /// </summary>
        public void Build(
            bool isCorrectAnswer,
            AssetReferenceT<AudioClip> audioClipReference,
            AssetReferenceT<AudioClip> wafAudioClipReference,
            string text,
            string capitalizedText)
        {
            _isTopic = true;
            _isCorrectAnswer = isCorrectAnswer;
            _audioClip = audioClipReference;
            _wafAudioClip = wafAudioClipReference;
            _text.text = text;
            
            _capitalizedText = capitalizedText;
            
            gameObject.SetActive(false);
        }
        
        /// <summary>
        /// The WAF clip and capitalized text keep whatever values they already had.
        /// </summary>
        public void Build(
            bool isCorrectAnswer,
            AssetReferenceT<AudioClip> audioClipReference,
            string text)
        {
            _isTopic = false;
            _isCorrectAnswer = isCorrectAnswer;
            _audioClip = audioClipReference;
            _text.text = text;
            
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Must run before the other members, which use the RectTransform, Button and CanvasGroup
        /// cached here. Listeners are cleared so repeated calls do not stack handlers, and the card
        /// fades in over half a second while staying non-interactive.
        /// </summary>
        public void Initialize(ITemplatesAudioService audioService, OnSelectedDelegate onSelectedDelegate, DidDropOnTargetDropzoneDelegate DidDropOnTargetDropzone, System.Action<TopicAndRetellOption> onSubmitAnswer)
        {
            _rectTransform = GetComponent<RectTransform>();
            gameObject.SetActive(true);
            
            _button = GetComponent<Button>();
            _button.interactable = true;
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnButtonClick);
            _onSelected = onSelectedDelegate;
            _onSubmitAnswer = onSubmitAnswer;
            _didDropOnTargetDropzone = DidDropOnTargetDropzone;
            
            _audioService = audioService;

            _isInPlay = true;

            _currentImage = _defaultImage;
            _selectedImage.color = _clear;
            _correctImage.color = _clear;
            _incorrectImage.color = _clear;
            
            SetImage(_defaultImage, 0f);
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0f;
            _canvasGroup.DOFade(1, 0.5f);
            _canvasGroup.interactable = false;
        }

        /// <summary>
        /// Enlarges the card, plays its clip until done or cancelled, then shrinks it; the image
        /// fades are not awaited.
        /// </summary>
        public async UniTask Present(CancellationToken cancellationToken)
        {
            SetImage(_selectedImage);
            
            transform
                .DOScale(Vector3.one * _dragScaleMultiplier, _defaultFadeTime)
                .SetEase(Ease.OutBack);

            await _audioService.PlayAudioUntilDone(
                _audioClip, 
                MixerGroupNames.MasteryVoice,
                cancellationToken: cancellationToken);

            transform
                .DOScale(Vector3.one, _defaultFadeTime)
                .SetEase(Ease.OutBack);
            
            SetImage(_defaultImage);
        }

        public void SaveListingPosition()
        {
            _answerBankPosition = transform.localPosition;
        }

        /// <summary>
        /// Fades in the correct or incorrect image without waiting for the fade.
        /// </summary>
        public void ShowHiddenColor(float fadeTime = _defaultFadeTime)
        {
            if (_isCorrectAnswer)
            {
                _ = SetImage(_correctImage, fadeTime);
            }
            else
            {
                _ = SetImage(_incorrectImage, fadeTime);
            }
        }

        /// <summary>
        /// A drag settles in 0.35 s with overshoot and a click in 0.6 s. The card then snaps
        /// exactly and reparents; SetParent keeps world position by default, so nothing jumps.
        /// </summary>
        public async UniTask MoveToDropzoneSlot(Transform slot, bool wasDragging = false)
        {
            float draggingDurationModifier = 0.35f;
            float clickDurationModifier = 0.6f;
            
            Ease ease = wasDragging ? Ease.OutBack : Ease.InOutQuad;
            float duration = wasDragging ? draggingDurationModifier : clickDurationModifier;
            
            await transform.DOMove(slot.position, duration).SetEase(ease).AsyncWaitForCompletion();
            
            transform.position = slot.position;
            transform.SetParent(slot);
        }

        /// <summary>
        /// A correct card, or any card in assessment mode, gets the locked image. A topic card then
        /// fades the Image from GetComponentInParent, switches to the capitalized text and grows to
        /// _topicFullSize. Any other card gets the incorrect image.
        /// </summary>
        public async UniTask LockIn(bool isAssessment = false)
        {
            if (_isCorrectAnswer || isAssessment)
            {
                await SetImage(_lockedImage, _defaultFadeTime);

                if (_isTopic)
                {
                    GetComponentInParent<Image>()
                        .DOFade(0, 0.25f);
                    
                    if (!string.IsNullOrEmpty(_capitalizedText))
                    {
                        _text.text = _capitalizedText;
                    }

                    float topicFullDuration = 0.5f;
                    await GetComponent<RectTransform>().DOSizeDelta(_topicFullSize, topicFullDuration)
                        .SetEase(Ease.OutBack).AsyncWaitForCompletion();
                }
            }
            else
            {
                await SetImage(_incorrectImage, _defaultFadeTime);
            }
        }

        /// <summary>
        /// No cancellation token is passed, so Interrupt does not stop this clip.
        /// </summary>
        public async UniTask PlayWAF()
        {
            await _audioService.PlayAudioUntilDone(
                _wafAudioClip,
                MixerGroupNames.MasteryVoice);
        }

        /// <summary>
        /// A newly chosen image starts from alpha 0, while re-choosing the current one fades from
        /// its present alpha. As last sibling it covers the previous image, which keeps its alpha.
        /// Example: default to selected fades the selected image from 0 to 1 over 0.25 s.
        /// </summary>
        private async UniTask SetImage(Image selectedImage, float fadeTime = _defaultFadeTime)
        {
            if (selectedImage != _currentImage)
            {
                selectedImage.SetAlpha(0);
                _currentImage = selectedImage;
            }
            
            selectedImage.transform.SetAsLastSibling();

            await selectedImage
                .DOFade(1, fadeTime)
                .AsyncWaitForCompletion();
        }

        /// <summary>
        /// The fade-out must come before _isInPlay is cleared, since ToggleInteractivityIfInPlay
        /// does nothing for a card out of play.
        /// </summary>
        public async UniTask TurnOff()
        {
            await ToggleInteractivityIfInPlay(false, false);

            _isInPlay = false;

            gameObject.SetActive(false);
        }

        public void Interrupt()
        {
            _audioCancellationSource.Cancel();
        }

        /// <summary>
        /// Neither the selection callback nor the clip is awaited, so the check below runs at once.
        /// Unless the card is dragging or submitted, it restores the default image and re-enables
        /// the button. A fresh token source backs each click's audio.
        /// </summary>
        private async void OnButtonClick()
        {
            _onSelected.Invoke(this);

            _audioCancellationSource = new CancellationTokenSource();

            SetImage(_selectedImage);
            _button.interactable = false;

            _ = _audioService.PlayAudioUntilDone(
                _audioClip, 
                MixerGroupNames.MasteryVoice,
                cancellationToken: _audioCancellationSource.Token);
        
            if (!_isDragging && !_isSubmitted)
            {
                SetImage(_defaultImage);
                _button.interactable = true;
            }
        }
        
        /// <summary>
        /// Drag permission, interactability and raycast blocking always change together, and the
        /// card then fades to full or zero alpha.
        /// </summary>
        public async UniTask ToggleInteractivityIfInPlay(bool isInteractable, bool visible = true, float fadeTime = 0.15f)
        {
            if (_isInPlay)
            {
                _isDraggable = isInteractable;
                _canvasGroup.interactable = isInteractable;
                _canvasGroup.blocksRaycasts = isInteractable;
                await _canvasGroup.DOFade(visible ? 1 : 0, fadeTime).AsyncWaitForCompletion();
            }
        }
        
        /// <summary>
        /// Turning raycast blocking off lets pointer raycasts pass through the card to whatever
        /// lies beneath it.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_isDraggable)
            {
                _onSelected.Invoke(this);

                _returnToAnswerBankTween?.Kill();
            
                transform.DOScale(Vector3.one * _dragScaleMultiplier, _defaultFadeTime).SetEase(Ease.OutBack);
        
                _canvasGroup.blocksRaycasts = false;
                transform.SetAsLastSibling();

                SetImage(_selectedImage);
                
                _isDragging = true;
            }
        }

        /// <summary>
        /// Follows the pointer projected onto the card's own plane.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!_isSubmitted)
            {
                if (_isDragging)
                {
                    if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, eventData.pressEventCamera, out Vector3 globalMousePosition))
                    {
                        _rectTransform.position = globalMousePosition;
                    }
                }
            }
        }

        /// <summary>
        /// On a hit, the card is marked submitted, locked but kept visible, and reported. On a
        /// miss, it returns to the bank position over half a second and blocks raycasts again.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!_isSubmitted)
            {
                if (_isDragging)
                {
                    _isDragging = false;
                    
                    transform.DOScale(Vector3.one, _defaultFadeTime).SetEase(Ease.OutBack);
                    
                    if (_didDropOnTargetDropzone(eventData))
                    {
                        _isSubmitted = true;
                        
                        _ = ToggleInteractivityIfInPlay(false, true);
                        _onSubmitAnswer(this);
                    }
                    else
                    {
                        SetImage(_defaultImage);
                    
                        float duration = 0.5f;
                        
                        _returnToAnswerBankTween = transform
                            .DOLocalMove(_answerBankPosition, duration)
                            .SetEase(Ease.OutBack);
                        _canvasGroup.blocksRaycasts = true;
                    }
                }
            }
        }

        public delegate UniTask OnSelectedDelegate(TopicAndRetellOption answerSelection);

        /// <summary>
        /// True when the drop counts as landing on the target drop zone.
        /// </summary>
        public delegate bool DidDropOnTargetDropzoneDelegate(PointerEventData eventData);
    }
}
