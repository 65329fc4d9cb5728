/*
 * Splits one tile whose text contains a "_" marker into a three-dropzone group: the text before
 * the marker goes in a left tile, the text after it in a right tile, and an empty center dropzone
 * sits between them. CreateGroup borrows two anchors from the sequencer's ReservedAnchors queue
 * and claims three empty sibling dropzones. It hides the starting dropzone and subscribes to
 * clicks, returns and fills. DismantleGroup reverses this and hands the anchors back, triggered
 * when a group tile is returned to its dropzone or dropped into one of the tracked empty
 * dropzones. Both transitions raise the game block event with true on entry and false when they
 * finish, and Dispose detaches every handler.
 */
namespace CYDAVIK.WordLayouts.Widgets.SilentEWordBuilder.TileComponents
{
    using CYDAVIK.AudioService;
    using CYDAVIK.MasteryUtilities.TransformExtensions;
    using CYDAVIK.Reading.TilesService.Data;
    using CYDAVIK.TemplatesCommon.API.Events;
    using CYDAVIK.TemplatesCommon.Services;
    using CYDAVIK.WordLayouts.TileComponents;
    using CYDAVIK.WordLayouts.TileComponents.Anchors;
    using CYDAVIK.WordLayouts.TileComponents.DropZones;
    using CYDAVIK.WordLayouts.Utilities;
    using Cysharp.Threading.Tasks;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using UnityEngine;

    /// <summary>
    /// The [field: SerializeField] attributes serialize the auto-property backing fields, so Unity
    /// can store and show the group's dropzones, original data and Assembled flag while the setters
    /// stay private.
    /// </summary>
    [Serializable]
    internal sealed class SilentEGroup : IDisposable
    {
        [field: SerializeField]
        public TileTextData OriginalData { get; private set; }

        [field: SerializeField]
        public TileDropzone LeftDropzone { get; private set; }

        [field: SerializeField]
        public TileDropzone CenterDropzone { get; private set; }

        [field: SerializeField]
        public TileDropzone RightDropzone { get; private set; }

        [field: SerializeField]
        public bool Assembled { get; private set; }

        /// <summary>
        /// Starting with an empty delegate means the event is never null, so invoking it needs no
        /// subscriber.
        /// </summary>
        public event Action GroupDismantledEvent = () => { };

        /// <summary>
        /// Sibling index of the starting dropzone under the sequencer, taken once at construction;
        /// CreateGroup clamps it to decide where the three group dropzones are placed.
        /// </summary>
        private int _triggeredIndex;
        private float _tileSizeMultiplier;
        private ITileAnchor _originalTile;
        private ITileAnchor _leftTileAnchor;
        private ITileAnchor _rightTileAnchor;

        private TileMaterialColor _originalTileColor;

        private ITemplatesAudioService _templatesAudioService;
        private TileDropzone _startingDropzone;

        private SplitTileSequencer _splitTileSequencer;
        private GameBlockEvent _gameBlockEvent;

        /// <summary>
        /// Empty dropzones left over after the group claims three; while assembled, a group tile
        /// landing in any of them dismantles the group.
        /// </summary>
        private Queue<TileDropzone> _trackedDropzones;

        private GameObject _mergeEffect;
        private Transform _mergeEffectParent;

        internal SilentEGroup(SplitTileSequencer splitTileSequencer, GameObject mergeEffect, TileDropzone startingDropzone, ITileAnchor originalTile, float tileSizeMultiplier,
            GameBlockEvent gameBlockEvent, ITemplatesAudioService templatesAudioService)
        {
            _templatesAudioService = templatesAudioService;
            _gameBlockEvent = gameBlockEvent;

            // The original parent is kept so DismantleGroup and Dispose can put the merge effect
            // back under it.
            _mergeEffectParent = mergeEffect.transform.parent;
            _mergeEffect = mergeEffect;

            _splitTileSequencer = splitTileSequencer;

            _startingDropzone = startingDropzone;

            _triggeredIndex = startingDropzone.transform.GetSiblingIndex();

            _originalTile = originalTile;
            // Captured before the split so both new tiles are created in the original tile's
            // color.
            _originalTileColor = originalTile.TileColor;

            _tileSizeMultiplier = tileSizeMultiplier;

            OriginalData = originalTile.TileTextData;
        }

        /// <summary>
        /// Only the pass where siblingIndex equals index does any work, so the three dropzones move
        /// only when index is below the child count. They take consecutive slots: index 2 gives
        /// left 2, center 3 and right 4.
        /// </summary>
        internal void UpdateGroupLayoutPositioning(int index)
        {
            var children = new List<Transform>(_splitTileSequencer.transform.GetChildren());

            // Loop through all the siblings.
            for (var siblingIndex = 0; siblingIndex < children.Count; siblingIndex++)
            {
                if (siblingIndex == index)
                {
                    LeftDropzone.transform.SetSiblingIndex(index);
                    CenterDropzone.transform.SetSiblingIndex(index + 1);
                    RightDropzone.transform.SetSiblingIndex(index + 2);
                }
            }
        }

        /// <summary>
        /// Find returns the matching TileDropzone or null, and Unity's implicit Object-to-bool
        /// conversion turns that into true only for a live, matching dropzone.
        /// </summary>
        internal bool IsDropZoneInGroup(Transform transform)
        {
            var dropzoneList = new List<TileDropzone>();
            dropzoneList.Add(LeftDropzone);
            dropzoneList.Add(CenterDropzone);
            dropzoneList.Add(RightDropzone);

            return dropzoneList.Find(dr => dr.transform == transform);
        }

        /// <summary>
        /// Only the two text tiles are checked, because the center dropzone holds no anchor. Both
        /// anchors must be set, which holds while the group is assembled.
        /// </summary>
        internal bool IsTileInGroup(Transform transform)
        {
            var tileAnchorList = new List<ITileAnchor>();
            tileAnchorList.Add(_leftTileAnchor);
            tileAnchorList.Add(_rightTileAnchor);

            return tileAnchorList.Find(dr => dr.GameObject.transform == transform) != null;
        }

        /// <summary>
        /// Maps a dropzone to its slot in the group: 0 left, 1 center, 2 right, and -1 when the
        /// transform belongs to none of them.
        /// </summary>
        internal int GetDropzoneLocation(Transform dropzoneTransform)
        {
            if (LeftDropzone.transform == dropzoneTransform)
                return 0;
            if (CenterDropzone.transform == dropzoneTransform)
                return 1;
            if (RightDropzone.transform == dropzoneTransform)
                return 2;

            return -1;
        }

        /// <summary>
        /// Returns early when the group is not assembled or the token is already cancelled. Both
        /// halves animate alongside the voice-over for the whole original word, and WhenAll waits
        /// for the slowest of the three before the outlines are switched off.
        /// </summary>
        internal async UniTask PlayAudioClip(TilesAnimationType tilesAnimationType, bool highlight = false, CancellationToken cancellationToken = default)
        {
            if (!Assembled)
                return;
            if (cancellationToken.IsCancellationRequested)
                return;

            var audioClip = OriginalData.AudioAddressableKey;

            if (highlight)
            {
                _leftTileAnchor.InstancedTile.OutlineActive = true;
                _rightTileAnchor.InstancedTile.OutlineActive = true;
            }

            // Animate the text and play the associated audio.
            await UniTask.WhenAll(
                _leftTileAnchor.InstancedTile.PlayAnimation(tilesAnimationType),
                _rightTileAnchor.InstancedTile.PlayAnimation(tilesAnimationType),
                _templatesAudioService.PlayAudioUntilDone(audioClip, null, MixerGroupNames.VO, cancellationToken: cancellationToken).AsUniTask());

            if (highlight)
            {
                _leftTileAnchor.InstancedTile.OutlineActive = false;
                _rightTileAnchor.InstancedTile.OutlineActive = false;
            }
        }

        /// <summary>
        /// Same flow as PlayAudioClip but without any audio: the two halves animate together and
        /// the outlines, if requested, clear after both finish.
        /// </summary>
        internal async UniTask PlayAnimation(TilesAnimationType tilesAnimationType, bool highlight = false, CancellationToken cancellationToken = default)
        {
            if (!Assembled)
                return;
            if (cancellationToken.IsCancellationRequested)
                return;

            var audioClip = OriginalData.AudioAddressableKey;

            if (highlight)
            {
                _leftTileAnchor.InstancedTile.OutlineActive = true;
                _rightTileAnchor.InstancedTile.OutlineActive = true;
            }

            // Animate the text.
            await UniTask.WhenAll(
                _leftTileAnchor.InstancedTile.PlayAnimation(tilesAnimationType),
                _rightTileAnchor.InstancedTile.PlayAnimation(tilesAnimationType));

            if (highlight)
            {
                _leftTileAnchor.InstancedTile.OutlineActive = false;
                _rightTileAnchor.InstancedTile.OutlineActive = false;
            }
        }

        internal async UniTask CreateGroup()
        {
            // Calling this again while assembled does nothing, so a second call cannot claim more
            // dropzones or anchors.
            if (Assembled)
                return;

            _gameBlockEvent?.RaiseEvent(true);

            // Define the string splits.
            TileTextData startingData = new(OriginalData.Text.SubstringBefore("_"), OriginalData.AudioAddressableKey);
            TileTextData endingData = new(OriginalData.Text.SubstringAfter("_"), OriginalData.AudioAddressableKey);

            // Create two new tile anchors.
            _leftTileAnchor = _splitTileSequencer.ReservedAnchors.Dequeue();
            _rightTileAnchor = _splitTileSequencer.ReservedAnchors.Dequeue();

            // Fill up any existing empty drop zones.
            Stack<TileDropzone> emptyDropzones = new Stack<TileDropzone>();

            // An empty dropzone is a child with no child transform of its own, and the starting
            // dropzone is skipped. Pushing onto a stack means pops come from the highest index
            // first. With empty children at 1, 4, 5 and 6, Left becomes 6, Center 5, Right 4, and
            // 1 is left over for tracking.
            for (var i = 0; i < _splitTileSequencer.transform.childCount; i++)
            {
                Transform currentChild = _splitTileSequencer.transform.GetChild(i);

                if ((currentChild.childCount < 1) && (currentChild != _startingDropzone.transform))
                    emptyDropzones.Push(currentChild.GetComponent<TileDropzone>());
            }

            // With fewer than three empties the anchors go back to the sequencer, the references
            // are cleared and input is unblocked. Assembled stays false, so a later call can try
            // again.
            if (emptyDropzones.Count < 3)
            {
                Debug.LogError("Not Enough Dropzones");
                _splitTileSequencer.ReturnReserveAnchor(_leftTileAnchor);
                _splitTileSequencer.ReturnReserveAnchor(_rightTileAnchor);
                _leftTileAnchor = null;
                _rightTileAnchor = null;
                _gameBlockEvent?.RaiseEvent(false);
                return;
            }
            else
            {
                LeftDropzone = emptyDropzones.Pop();
                // The claimed dropzones stay hidden until ConfigureDropzone has filled and
                // positioned them.
                LeftDropzone.gameObject.SetActive(false);
                CenterDropzone = emptyDropzones.Pop();
                CenterDropzone.gameObject.SetActive(false);
                RightDropzone = emptyDropzones.Pop();
                RightDropzone.gameObject.SetActive(false);
            }

            int startingIndex;

            // Clamps the insertion point near the ends of the row. With 8 children, a triggered
            // index of 7 or more gives 5, so the group fills slots 5, 6 and 7. An index of 0 or
            // less gives 0.
            if (_triggeredIndex <= 0)
                startingIndex = 0;
            else if (_triggeredIndex >= _splitTileSequencer.transform.childCount - 1)
                startingIndex = _splitTileSequencer.transform.childCount - 3;
            else
                startingIndex = _triggeredIndex;

            // The effect is disabled, moved to the starting dropzone, then re-enabled so it
            // appears at the new position.
            _mergeEffect.SetActive(false);
            _mergeEffect.transform.position = _startingDropzone.transform.position;
            _mergeEffect.SetActive(true);

            _templatesAudioService.PlayAudioUntilDone("SFXDrop", null, MixerGroupNames.SFX);
            // The original tile's merge animation finishes before its dropzone is hidden and the
            // split tiles appear.
            await _originalTile.InstancedTile.PlayAnimation(TilesAnimationType.TileMerge);

            _startingDropzone.gameObject.SetActive(false);

            // Update the drop zone positions.
            UpdateGroupLayoutPositioning(startingIndex);

            // Configure the drop zone and insert the tile anchor.
            await UniTask.WhenAll(
                ConfigureDropzone(startingData, LeftDropzone, _leftTileAnchor, _tileSizeMultiplier, false),
                ConfigureDropzone(CenterDropzone),
                ConfigureDropzone(endingData, RightDropzone, _rightTileAnchor, _tileSizeMultiplier, false));

            _trackedDropzones = new Queue<TileDropzone>();

            while (emptyDropzones.Count > 0)
            {
                TileDropzone emptyDropzone = emptyDropzones.Pop();
                emptyDropzone.DragItemAdded += OnEmptyDropzoneFilled;

                _trackedDropzones.Enqueue(emptyDropzone);
            }

            // Tapping either half replays the word, and returning either half to its own dropzone
            // dismantles the group.
            _leftTileAnchor.TileClickedEvent += OnTileClickedEvent;
            LeftDropzone.DragItemReturned += OnDragItemReturned;
            _rightTileAnchor.TileClickedEvent += OnTileClickedEvent;
            RightDropzone.DragItemReturned += OnDragItemReturned;

            // Assembled is set only once everything is wired, so PlayAudioClip, PlayAnimation and
            // DismantleGroup do nothing during setup.
            Assembled = true;
            _mergeEffect.SetActive(false);
            _gameBlockEvent?.RaiseEvent(false);
        }

        /// <summary>
        /// Fills by tiles that are not part of this group are ignored. The handlers are detached
        /// before dismantling, and DismantleGroup's own detach loop then finds nothing left to
        /// remove.
        /// </summary>
        private async void OnEmptyDropzoneFilled(TileDropzone obj)
        {
            if (!IsTileInGroup(obj.TileAnchor.GameObject.transform))
                return;

            while (_trackedDropzones.Count > 0)
                _trackedDropzones.Dequeue().DragItemAdded -= OnEmptyDropzoneFilled;

            _trackedDropzones = null;

            _leftTileAnchor.TileClickedEvent -= OnTileClickedEvent;
            LeftDropzone.DragItemReturned -= OnDragItemReturned;

            _rightTileAnchor.TileClickedEvent -= OnTileClickedEvent;
            RightDropzone.DragItemReturned -= OnDragItemReturned;

            await DismantleGroup();
        }

        /// <summary>
        /// Called fire-and-forget from the click event with no cancellation token; it bounces both
        /// halves while the word plays.
        /// </summary>
        private async void OnTileClickedEvent(ITileAnchor obj)
        {
            await PlayAudioClip(TilesAnimationType.TileBounce);
        }

        internal async UniTask DismantleGroup()
        {
            // Does nothing when not assembled, so a second trigger during or after dismantling has
            // no effect.
            if (!Assembled)
                return;

            _gameBlockEvent?.RaiseEvent(true);

            // Clear events.
            while (_trackedDropzones?.Count > 0)
                _trackedDropzones.Dequeue().DragItemAdded -= OnEmptyDropzoneFilled;

            _trackedDropzones = null;

            _leftTileAnchor.TileClickedEvent -= OnTileClickedEvent;
            LeftDropzone.DragItemReturned -= OnDragItemReturned;
            _rightTileAnchor.TileClickedEvent -= OnTileClickedEvent;
            RightDropzone.DragItemReturned -= OnDragItemReturned;

            // Clean up the right dropzone.
            _rightTileAnchor.Clear();
            _splitTileSequencer.ReturnReserveAnchor(_rightTileAnchor);
            RightDropzone.SetGroupStatus(false);

            // Clean up the center dropzone.
            CenterDropzone.SetGroupStatus(false);

            // Clean up the left dropzone.
            _leftTileAnchor.Clear();
            _splitTileSequencer.ReturnReserveAnchor(_leftTileAnchor);
            LeftDropzone.SetGroupStatus(false);

            _mergeEffect.SetActive(false);

            // The original tile is reset to its parent's origin before it is shown again.
            _originalTile.GameObject.transform.localPosition = Vector3.zero;
            _mergeEffect.transform.position = CenterDropzone.transform.position;
            _mergeEffect.SetActive(true);

            _mergeEffect.transform.SetParent(_mergeEffectParent);

            // The returns are awaited one after another, and the starting dropzone and original
            // tile reappear only after the three group dropzones have returned.
            await CenterDropzone.ReturnTile(false, 1f);
            await LeftDropzone.ReturnTile(true, 1f);
            await RightDropzone.ReturnTile(true, 1f);
            _startingDropzone.gameObject.SetActive(true);
            _originalTile.GameObject.SetActive(true);
            await _startingDropzone.ReturnTile(false, 1f);

            // Listeners run while Assembled is still true; it becomes false only after they have
            // been invoked.
            GroupDismantledEvent?.Invoke();

            Assembled = false;
            _gameBlockEvent?.RaiseEvent(false);
        }

        /// <summary>
        /// Any drag item returned to the left or right dropzone dismantles the group.
        /// </summary>
        private async void OnDragItemReturned(TileDropzone obj)
        {
            _leftTileAnchor.TileClickedEvent -= OnTileClickedEvent;
            LeftDropzone.DragItemReturned -= OnDragItemReturned;
            _rightTileAnchor.TileClickedEvent -= OnTileClickedEvent;
            RightDropzone.DragItemReturned -= OnDragItemReturned;

            await DismantleGroup();
        }

        /// <summary>
        /// With force, the drag item is reparented and snapped to its origin at once. Otherwise it
        /// tweens back, and WaitUntil checks each frame until the tween's completion callback
        /// clears the flag, then its local position is zeroed.
        /// </summary>
        private async UniTask ReturnTile(
            ITileAnchor tileAnchor,
            bool force = false,
            float tweenDuration = 1f)
        {
            if (tileAnchor == null)
                return;

            var dragItem = tileAnchor.GetDragComponent();

            if (force)
            {
                dragItem.ParentTo(dragItem.OriginParent);
                dragItem.Transform.localPosition = Vector3.zero;
            }
            else
            {
                bool waitForTween = true;

                dragItem.TweenTo(tweenDuration, dragItem.OriginParent, dragItem.OriginLocalOffset,
                    () =>
                    {
                        dragItem.ParentTo(dragItem.OriginParent);
                        waitForTween = false;
                    });

                await UniTask.WaitUntil(() => !waitForTween);
                dragItem.Transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// The anchor is parented under the dropzone as its first child, then the tile is created
        /// with the original color and size multiplier. The dropzone becomes visible only after the
        /// tile exists and is centered. CreateGroup always passes false for playAudio.
        /// </summary>
        private async UniTask ConfigureDropzone(TileTextData textData,
            TileDropzone tileDropzone, ITileAnchor tileAnchor,
            float tileSizeMultiplier, bool playAudio)
        {
            tileDropzone.SetGroupStatus(true);

            tileDropzone.AddDragItem(tileAnchor.GetDragComponent());
            tileAnchor.GameObject.transform.SetParent(tileDropzone.transform);
            tileAnchor.GameObject.transform.SetAsFirstSibling();

            await tileAnchor.CreateTile(textData, _originalTileColor, playAudio, tileSizeMultiplier);
            tileDropzone.CenterChildToParent();
            tileDropzone.gameObject.SetActive(true);

            _templatesAudioService.PlayAudioUntilDone("SFXDrop", null, MixerGroupNames.SFX);
            await tileAnchor.InstancedTile.PlayAnimation(TilesAnimationType.TileMerge);
        }

        private UniTask ConfigureDropzone(TileDropzone tileDropzone)
        {
            tileDropzone.SetGroupStatus(true);

            // The center gap gets a fixed size of 120 by 190 only when the dropzone uses a
            // RectTransform.
            if (tileDropzone.transform is RectTransform rect)
                rect.sizeDelta = new Vector2(120f, 190f);

            tileDropzone.gameObject.SetActive(true);

            // The work is synchronous, and returning a completed task lets this overload sit in
            // the same WhenAll as the tile-filling overload.
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// The merge effect goes back under its original parent, the tracked dropzones are
        /// detached, and every handler and reference is cleared. The null checks let this run
        /// before CreateGroup has assigned the anchors or dropzones.
        /// </summary>
        public void Dispose()
        {
            if (_mergeEffect != null)
                _mergeEffect.transform.SetParent(_mergeEffectParent);

            _mergeEffectParent = null;
            _mergeEffect = null;

            while (_trackedDropzones?.Count > 0)
                _trackedDropzones.Dequeue().DragItemAdded -= OnEmptyDropzoneFilled;

            _trackedDropzones = null;

            if (_leftTileAnchor != null)
                _leftTileAnchor.TileClickedEvent -= OnTileClickedEvent;

            if (_rightTileAnchor != null)
                _rightTileAnchor.TileClickedEvent -= OnTileClickedEvent;

            if (LeftDropzone != null)
                LeftDropzone.DragItemReturned -= OnDragItemReturned;

            if (CenterDropzone != null)
                CenterDropzone.DragItemRemoved -= OnDragItemReturned;

            if (RightDropzone != null)
                RightDropzone.DragItemReturned -= OnDragItemReturned;

            _splitTileSequencer = null;
            _originalTile = null;
            _tileSizeMultiplier = 0f;
            _leftTileAnchor = null;
            LeftDropzone = null;
            OriginalData = null;
            CenterDropzone = null;
            RightDropzone = null;
            _rightTileAnchor = null;
        }
    }
}
