/*
 * Drives one draggable, tappable answer card in a sequencing question. A controller wires it up
 * with Setup and Initialize and then gets callbacks on tap, drag start and release. It
 * cross-references a SequenceDropSlot: the slot stores the card, and the card keeps
 * _lastKnownPositionInDropZone so it can clear or check that slot later. Several stacked
 * background images show its state. SetImage brings one to the front and fades it in; the others
 * are not faded out. Voice-over runs under a CancellationTokenSource that Interrupt cancels.
 */
using System;
using System.Threading;
using CYDAVIK.AddressableLoadingFramework;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    public class SequenceOption : MonoBehaviour,
        IInitializePotentialDragHandler, 
        IBeginDragHandler, 
        IDragHandler, 
        IEndDragHandler, 
        IPointerDownHandler,
        IPointerUpHandler
    {
        public delegate UniTask OnDraggedDelegate(SequenceOption answerSelection);
        public delegate UniTask OnReleasedDelegate(SequenceOption answerSelection, bool isOverDropSlot);
        public delegate UniTask OnSelectedDelegate(SequenceOption answerSelection);

        public Button Button => _button;

        [Header("Populated at build time")]
        [SerializeField] private Image _sequenceImage;
        [SerializeField] private string _text;
        [SerializeField] private AssetReferenceT<AudioClip> _audioClip;
        [SerializeField] private CanvasGroup _draggableCanvasGroup;
        [SerializeField] private Button _button;

        [Header("Background Image States")]
        [SerializeField] Image _defaultBackgroundStateImage;
        [SerializeField] Image _correctBackgroundStateImage;
        [SerializeField] Image _incorrectBackgroundStateImage;
        [SerializeField] Image _selectedBackgroundStateImage;
        [SerializeField] Image _tappedBackgroundStateImage;
        Image _currentBackgroundStateImage;

        /// <summary>
        /// A new source is created on each Present and pointer-down, so Interrupt cancels only the
        /// most recent playback.
        /// </summary>
        CancellationTokenSource _audioCancellationSource = new CancellationTokenSource();
        /// <summary>
        /// Matched against a drop slot's ID to decide whether the card is in the right place.
        /// </summary>
        [SerializeField] int _sequenceId;
        Vector3 _homePosition;
        /// <summary>
        /// Captured in Initialize as the card's parent at that moment; Dismiss returns the card
        /// there.
        /// </summary>
        RectTransform _homeTransform;

        /// <summary>
        /// White with zero alpha: hides a state image without changing its tint.
        /// </summary>
        readonly Color _clear = new Color32(255, 255, 255, 0);

        /// <summary>
        /// Written by SequenceDropSlot.SlotAnswerOption; it can outlive the slot's own record after
        /// ClearSlot.
        /// </summary>
        public SequenceDropSlot _lastKnownPositionInDropZone;
        private RectTransform _draggingObject;
        private bool _isInCorrectSlot;
        private const float _defaultFadeTime = .15f;
        private ITemplatesAudioService _audioService;
        OnSelectedDelegate _onSelected;
        OnDraggedDelegate _onDragged;
        OnReleasedDelegate _onReleased;

        /// <summary>
        /// The order passed in becomes the sequence ID that IsSlottedItemCorrect checks.
        /// </summary>
        public void Setup(int order, AssetReferenceT<AudioClip> audioClipReference)
        {
            _sequenceId = order;
            _audioClip = audioClipReference;
        }

        /// <summary>
        /// Must be called while the card sits under its home parent and before any pointer event,
        /// since the handlers call the stored delegates and audio service unchecked.
        /// </summary>
        public void Initialize(
            ITemplatesAudioService audioService, 
            OnSelectedDelegate onSelectedDelegate,
            OnDraggedDelegate onDraggedDelegate, 
            OnReleasedDelegate onReleasedDelegate)
        {
            _onSelected = onSelectedDelegate;
            _onDragged = onDraggedDelegate;
            _onReleased = onReleasedDelegate;

            _draggingObject = transform as RectTransform;
            _draggableCanvasGroup = GetComponent<CanvasGroup>();
            _audioService = audioService;
            _button.interactable = true;
            // Clearing listeners stops handlers from a previous round firing again on reuse.
            _button.onClick.RemoveAllListeners();

            _currentBackgroundStateImage = _defaultBackgroundStateImage;
            _selectedBackgroundStateImage.color = _clear;
            _correctBackgroundStateImage.color = _clear;
            _incorrectBackgroundStateImage.color = _clear;
            _tappedBackgroundStateImage.color = _clear;
            _defaultBackgroundStateImage.color = Color.white;
            _homeTransform = transform.parent.GetComponent<RectTransform>();

            // The default image is already current, so its alpha is not reset; it is just raised
            // to the top with a zero-length fade.
            SetImage(_defaultBackgroundStateImage, 0);
        }

        /// <summary>
        /// Highlights the card and scales it to 110% over 0.25s. It then waits for the clip to
        /// finish or for Interrupt to cancel it, and returns the card to normal size and the
        /// default image.
        /// </summary>
        public async UniTask Present()
        {
            SetImage(_selectedBackgroundStateImage, _defaultFadeTime);
            transform.DOScale(Vector3.one * 1.1f, .25f).SetEase(Ease.OutBack);
            _audioCancellationSource = new CancellationTokenSource();

            if(_audioClip != null)
            {
                await _audioService.PlayAudioUntilDone(_audioClip, MixerGroupNames.VoiceOver, cancellationToken: _audioCancellationSource.Token);
            }

            transform.DOScale(Vector3.one, .25f).SetEase(Ease.OutBack);
            SetImage(_defaultBackgroundStateImage, _defaultFadeTime);
        }

        /// <summary>
        /// Alpha is reset to 0 only when switching images, so a new state fades in from
        /// transparent. Re-selecting the current image fades from its present alpha. Moving it to
        /// the last sibling draws it over the other state images, which keep whatever alpha they
        /// had.
        /// </summary>
        private void SetImage(Image selectedImage, float fadeTime = _defaultFadeTime)
        {
            if (selectedImage != _currentBackgroundStateImage)
            {
                _currentBackgroundStateImage = selectedImage;
                _currentBackgroundStateImage.SetAlpha(0);
            }
            selectedImage.transform.SetAsLastSibling();
            selectedImage.DOFade(1, fadeTime);
        }

        public void ShowHiddenColor(float fadeTime = .15f)
        {
            // Correct only if the remembered slot still holds this card and its ID matches. With
            // no remembered slot, null == this is false, so the card shows as incorrect.
            _isInCorrectSlot = _lastKnownPositionInDropZone?.GetSlottedItem() == this && _lastKnownPositionInDropZone.IsSlottedItemCorrect();
            if (_isInCorrectSlot)
            {
                SetImage(_correctBackgroundStateImage, fadeTime);
            }
            else
            {
                SetImage(_incorrectBackgroundStateImage, fadeTime);
            }
        }

        public void Interrupt()
        {
            _audioCancellationSource.Cancel();
            Deselect();
        }

        public async UniTask Dismiss()
        {
            // The slot is cleared and forgotten before the move, so ClearLastKnownDropSlotPosition
            // below has no slot left to act on.
            _lastKnownPositionInDropZone?.ClearSlot();
            _lastKnownPositionInDropZone = null;
            ClearLastKnownDropSlotPosition();
            // The move happens in world space; reparenting afterwards keeps the final position,
            // because SetParent keeps world position by default.
            await transform.DOMove(_homeTransform.position, .25f).AsyncWaitForCompletion();

            transform.SetParent(_homeTransform);
        }

        /// <summary>
        /// Moves to the slot, reparents, and then registers with the slot, which also updates this
        /// card's remembered slot. The slot it came from is not told.
        /// </summary>
        public async UniTask Swap(SequenceDropSlot dropSlot)
        {
            var newPositon = dropSlot.GetComponent<RectTransform>();
            await transform.DOMove(newPositon.position, .25f).AsyncWaitForCompletion();

            transform.SetParent(newPositon);
            dropSlot.SlotAnswerOption(this);
        }

        /// <summary>
        /// TurnOff and TurnOn change only raycast blocking; the button's interactable state is left
        /// as it is.
        /// </summary>
        public async UniTask TurnOff()
        {
            _draggableCanvasGroup.blocksRaycasts = false;
        }

        public async UniTask TurnOn()
        {
            _draggableCanvasGroup.blocksRaycasts = true;
        }

        /// <summary>
        /// Sets both the button and raycast blocking, so the card neither clicks nor drags when
        /// false.
        /// </summary>
        public async UniTask ToggleInteractivity(bool isInteractable, float fadeTime = .15f)
        {
            _button.interactable = isInteractable;
            _draggableCanvasGroup.blocksRaycasts = isInteractable;
        }

        public void Deselect()
        {
            SetImage(_defaultBackgroundStateImage, _defaultFadeTime);
        }

        #region Drag Handlers
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // With no drag threshold, even a tiny pointer move starts a drag.
            eventData.useDragThreshold = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _onDragged.Invoke(this);
            // Empties the slot's record but keeps the reference, so the card still knows where it
            // came from.
            _lastKnownPositionInDropZone?.ClearSlot();
        
            // Turning off raycasts on the card lets the pointer raycast reach the drop slot
            // beneath it.
            _draggableCanvasGroup.blocksRaycasts = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Converts the pointer's screen point into a world point on the card's plane and
            // follows it. The scale tween restarts on every drag event.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_draggingObject, eventData.position, eventData.pressEventCamera, out Vector3 globalMousePos))
            {
                _draggingObject.position = globalMousePos;
                transform.DOScale(Vector3.one * 1.1f, .25f).SetEase(Ease.OutBack);
                // World position is clamped to x in [-6, 6] and y in [-3, 3], with z forced to 0.
                // Example: a pointer at world (8, -5) puts the card at (6, -3).
                transform.position = new Vector3(Mathf.Clamp(transform.position.x, -6, 6), Mathf.Clamp(transform.position.y, -3, 3), 0);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _draggableCanvasGroup.blocksRaycasts = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            transform.DOScale(Vector3.one, .25f).SetEase(Ease.OutBack);
            SetImage(_defaultBackgroundStateImage, _defaultFadeTime);
        
            // Check if the element was dropped over a drop zone
            GameObject releasedOver = eventData.pointerCurrentRaycast.gameObject;
            if (releasedOver != null && releasedOver.gameObject.GetComponent<SequenceDropSlot>() != null)
            {
                _onReleased.Invoke(this, true);
            }
            else
            {
                _onReleased.Invoke(this, false);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Raycasts stay off until OnEndDrag turns them back on; a tap with no drag does not
            // restore them here.
            _draggableCanvasGroup.blocksRaycasts = false;
            transform.SetParent(transform.parent);


            _onSelected.Invoke(this);
            _audioCancellationSource = new CancellationTokenSource();
            SetImage(_tappedBackgroundStateImage, _defaultFadeTime);

            if(_audioClip != null)
            {
                // Not awaited, so the next line switches to the default image in the same frame
                // while the clip keeps playing.
                _audioService.PlayAudioUntilDone(_audioClip, MixerGroupNames.VoiceOver, cancellationToken: _audioCancellationSource.Token);
            }

            SetImage(_defaultBackgroundStateImage, _defaultFadeTime);
        }
        #endregion

        public int GetSequenceID()
        {
            return _sequenceId;
        }

        public void UpdateLastKnownDropSlotPosition(SequenceDropSlot newPosition)
        {
            _lastKnownPositionInDropZone = newPosition;
        }

        /// <summary>
        /// Only the slot's record is cleared; this card's reference to the slot is kept.
        /// </summary>
        public void ClearLastKnownDropSlotPosition()
        {
            _lastKnownPositionInDropZone?.ClearSlot();
        }

        public SequenceDropSlot GetLastKnowDropSlotPosition()
        {
            return _lastKnownPositionInDropZone;
        }
    }
}
