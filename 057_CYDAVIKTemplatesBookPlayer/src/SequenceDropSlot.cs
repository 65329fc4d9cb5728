/*
 * A drop target for a sequencing question that records which SequenceOption it holds and reports
 * whether that option belongs there. OnDrop snaps a dragged option into the slot, plays a sound
 * and hands the new and old options to a callback. It does not update its own record there; the
 * callback does that through SlotAnswerOption or UnSlotAnswerOption. Initialize must run before
 * any drop, because OnDrop calls both the audio service and the callback.
 */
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
    public class SequenceDropSlot : MonoBehaviour, IDropHandler
    {
        /// <summary>
        /// The arguments are the option being dropped, the option the slot held before the drop
        /// (null if empty), and this slot.
        /// </summary>
        public delegate UniTask OnDroppedDelegate(SequenceOption droppedItem, SequenceOption previouslyDroppedItem, SequenceDropSlot dropZone);

        [Header("Background Image States")]
        [SerializeField] private Sprite _defaultBackgroundStateSprite;
        [SerializeField] private Sprite _higlightBackgroundStateSprite;
        [SerializeField] private Image _currentBackgroundStateImage;

        [SerializeField] private AssetReferenceT<AudioClip> _audioClip;

        [SerializeField]SequenceOption _slottedItem;
        /// <summary>
        /// -1 marks an empty slot; it is never a real sequence ID here.
        /// </summary>
        [SerializeField] int _slottedItemID = -1;
        /// <summary>
        /// Compared against the slotted option's sequence ID to judge correctness.
        /// </summary>
        [SerializeField] int _dropSlotID;
        private ITemplatesAudioService _audioService;
        OnDroppedDelegate _onDropped;

        [SerializeField] public void Initialize(ITemplatesAudioService audioService, OnDroppedDelegate onDroppedDelegate)
        {
            _onDropped = onDroppedDelegate;
            _audioService = audioService;
        }

        public void OnDrop(PointerEventData eventData)
        {
            // Only drags that come from a SequenceOption are accepted; other drags are ignored.
            if(eventData.pointerDrag?.GetComponent<SequenceOption>())
            {
                eventData.pointerDrag.transform.SetParent(transform);
                eventData.pointerDrag.gameObject.transform.localPosition = Vector3.zero;

                _audioService.PlayAudio(_audioClip, MixerGroupNames.VoiceOver);

                // _slottedItem is passed before anything changes it, so the callback sees the
                // previous occupant. The returned UniTask is not awaited.
                _onDropped(eventData.pointerDrag.GetComponent<SequenceOption>(), _slottedItem, this);
                SetImageSprite(_defaultBackgroundStateSprite);
            }
        }

        public void SlotAnswerOption(SequenceOption newAnswerOption)
        {
            newAnswerOption.UpdateLastKnownDropSlotPosition(this);
            _slottedItem = newAnswerOption;
            _slottedItemID = _slottedItem.GetSequenceID();
        }

        /// <summary>
        /// Only clears the slot if it still holds this option, so a stale call from a moved option
        /// cannot empty a slot that now holds another.
        /// </summary>
        public void UnSlotAnswerOption(SequenceOption oldAnswerOption)
        {
            if(_slottedItem == oldAnswerOption)
            {
                _slottedItem = null;
                _slottedItemID = -1;
            }
        }

        public void ClearSlot()
        {
            _slottedItem = null;
            _slottedItemID = -1;
        }

        /// <summary>
        /// Example: slot ID 2 holding an option with sequence ID 2 gives true. An empty slot
        /// compares 2 with -1 and gives false.
        /// </summary>
        public bool IsSlottedItemCorrect()
        {
            return _dropSlotID == _slottedItemID;
        }

        public bool IsAnswerOptionSlotted()
        {
            return _slottedItem != null;
        }

        public void SetDefaultBackground()
        {
            SetImageSprite(_defaultBackgroundStateSprite);
        }

        public void SetReadyForDrop()
        {
            SetImageSprite(_higlightBackgroundStateSprite);
        }

        public SequenceOption GetSlottedItem()
        {
            return _slottedItem;
        }

        /// <summary>
        /// Leaves the sprite alone when it is already set.
        /// </summary>
        private void SetImageSprite(Sprite selectedSprite)
        {
            if (selectedSprite != _currentBackgroundStateImage.sprite)
            {
                _currentBackgroundStateImage.sprite = selectedSprite;
            }
        }
    }
}
