/*
 * A drop zone slot for one letter tile: it rejects overlapping drops unless marked as grouped,
 * resizes itself and its collider to whatever child it holds, and tweens tiles in and out on
 * request. Its state is the current drag item and the TileAnchor read from that item. AddDragItem
 * sets both and disables the collider; RemoveDragItem clears them and remembers the last item, so
 * that a later return to origin reported by the drag-and-drop service can be matched to this zone.
 * Listeners follow each step through the events.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone.DropZoneImplementations;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using Zenject;

#nullable enable

namespace CYDAVIK.WordLayouts.TileComponents.DropZones
{
    public class TileDropzone : DropZoneBase
    {
        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without any subscriber.
        /// </summary>
        public event Action<TileDropzone> DragItemAdded = (dropzone) => { };
        public event Action DragItemTweenCompleted = () => { };
        public event Action<TileDropzone> DragItemRemoved = (dropzone) => { };
        public event Action<TileDropzone> DragItemReturned = (dropzone) => { };
        public event Action<TileDropzone, IDragItem> DragItemOverlap = (dropzone, di) => { };
        public event Action<TileDropzone, ITileAnchor> SilentETileSet = (dropzone, anchor) => { };

        /// <summary>
        /// Used as the third component of the collider size when a child fills the zone.
        /// </summary>
        [SerializeField]
        private float _colliderFilledDepth = 0.1f;

        public ITileAnchor? TileAnchor { get; private set; } = null;
        public bool GroupedDropzone { get; private set; } = false;

        private IDragItem? _currentDragItem = null;
        /// <summary>
        /// Holds the most recently removed item until the service reports that item back at its
        /// origin; DragItemReturned then fires once and this field is cleared.
        /// </summary>
        private IDragItem? _lastDragItem = null;

        private BoxCollider2D? _boxCollider;
        private RectTransform? _rectTransform;

        /// <summary>
        /// Captured in OnInit and restored when the zone loses its last child.
        /// </summary>
        private Vector2 _startingSize = Vector2.zero;

        private IDragAndDropService? _dragAndDropService;

        [Inject]
        private void InjectDependencies(IDragAndDropService dragAndDropService)
        {
            _dragAndDropService = dragAndDropService;
            // Paired with the unregistration in OnDestroy, which stops return notifications once
            // this zone is destroyed.
            _dragAndDropService.RegisterDragItemReturnedToOrigin(OnDragItemReturned);
        }

        private void OnDragItemReturned(IDragItem dragItem)
        {
            if (dragItem != _lastDragItem) { return; }

            _lastDragItem = null;
            DragItemReturned?.Invoke(this);
        }

        public void OnDragItemTweenComplete()
        {
            DragItemTweenCompleted?.Invoke();
        }

        protected override void OnInit()
        {
            DropZoneDataCheck<DropZoneData>();

            _boxCollider = GetComponent<BoxCollider2D>();

            _rectTransform = transform as RectTransform;

            if (_rectTransform != null)
            {
                _startingSize = _rectTransform.sizeDelta;
            }
        }

        public override IDragItem? AddDragItem(IDragItem dragItem)
        {
            // A held item or any child transform counts as occupancy, so a tile parented here
            // without AddDragItem still blocks drops. A grouped zone skips this check and takes
            // the new item over the current one.
            if (_currentDragItem != null || transform.childCount > 0)
            {
                if(!GroupedDropzone)
                {
                    DragItemOverlap?.Invoke(this, dragItem);
                    return null;
                }
            }

            // Read only once the item is taken, so a rejected overlap leaves the held tile's anchor.
            TileAnchor = dragItem.Transform.GetComponent<ITileAnchor>();

            _currentDragItem = dragItem;
            _currentDragItem.SetCurrentDropZone(this);

            // The collider stays off while an item is held, so the zone is not hit again;
            // RemoveDragItem turns it back on.
            _boxCollider!.enabled = false;

            DragItemAdded?.Invoke(this);

            // Every path returns null; the only difference is whether SilentETileSet is raised,
            // which happens for a tile whose text contains an underscore.
            if (!TileAnchor.IsSilentETile())
            {
                return null;
            }

            SilentETileSet?.Invoke(this, TileAnchor);
            return null;
        }


        public override void RemoveDragItem(IDragItem dragItem)
        {
            if (_currentDragItem != dragItem)
            {
                return;
            }

            // The removal event fires before the item's zone and TileAnchor are cleared, so
            // listeners can still read TileAnchor.
            DragItemRemoved?.Invoke(this);

            dragItem.SetCurrentDropZone(null);

            _lastDragItem = _currentDragItem;
            _currentDragItem = null;

            _boxCollider!.enabled = true;

            TileAnchor = null;
        }

        /// <summary>
        /// With force, the tile snaps to its origin parent at zero offset right away. Otherwise it
        /// tweens to the origin offset, and the task completes only after the tween callback zeroes
        /// its position.
        /// </summary>
        public async UniTask ReturnTile(bool force, float tweenDuration = 1f)
        {
            if (TileAnchor == null) { return; }

            IDragItem dragItem = TileAnchor.GetDragComponent();

            RemoveDragItem(dragItem);

            // The origin parent may have been deactivated, so it is reactivated before the tile is
            // reparented into it.
            dragItem.OriginParent.gameObject.SetActive(true);
            dragItem.ParentTo(dragItem.OriginParent);

            if (force)
            {
                dragItem.Transform.localPosition = Vector3.zero;
                return;
            }

            bool waitForTween = true;

            dragItem.TweenTo(tweenDuration, dragItem.OriginParent, dragItem.OriginLocalOffset, () =>
            {
                dragItem.Transform.localPosition = Vector3.zero;
                waitForTween = false;
            });

            await UniTask.WaitUntil(() => !waitForTween);
        }

        public async UniTask SetTile(ITileAnchor? tileAnchor, float tweenDuration = 1f, bool returnCurrent = true)
        {
            if (tileAnchor == null) { return; }
            await SetTile(tileAnchor.GetDragComponent(), tweenDuration, returnCurrent);
        }

        /// <summary>
        /// First, any held tile is tweened back and awaited. Then the new item is added and tweened
        /// to the drop transform, and it is reparented here only when that tween completes, which
        /// triggers the resize in OnTransformChildrenChanged.
        /// </summary>
        public async UniTask SetTile(IDragItem? dragItem, float tweenDuration = 1f, bool returnCurrent = true)
        {
            if (dragItem == null) { return; }

            // With returnCurrent false, the held tile stays where it is, and the new item then
            // goes through the overlap rule in AddDragItem.
            if (TileAnchor != null && returnCurrent)
            {
                await ReturnTile(false, tweenDuration);
            }

            AddDragItem(dragItem);

            bool waitForTween = true;
            dragItem.TweenTo(tweenDuration, GetDropTransform(dragItem), () =>
            {
                dragItem.ParentTo(transform);
                waitForTween = false;
            });

            await UniTask.WaitUntil(() => !waitForTween);
        }

        public override Transform GetDropTransform(IDragItem dragItem)
        {
            return _dropTransform;
        }

        public override IDragItem[] GetDragItems()
        {
            if (_currentDragItem == null) { return new IDragItem[0]; }

            return new IDragItem[] { _currentDragItem };
        }

        protected override bool CheckIfFull()
        {
            return _currentDragItem != null;
        }

        /// <summary>
        /// Unity calls this when children are added or removed: with a child present, the zone fits
        /// itself to that child; with none, it returns to its starting size.
        /// </summary>
        private void OnTransformChildrenChanged()
        {
            if (transform.childCount > 0)
            {
                CenterChildToParent();
                return;
            }

            _rectTransform!.sizeDelta = _startingSize;
            _boxCollider!.size = new Vector3(_startingSize.x, _startingSize.y);
        }

        public void SetGroupStatus(bool isGrouped)
        {
            GroupedDropzone = isGrouped;
        }

        /// <summary>
        /// Centres the first child with middle anchors and pivot, unit scale and zero offset, then
        /// copies the child's sizeDelta to the zone and its collider; for example, a 120 by 80
        /// child makes the zone 120 by 80.
        /// </summary>
        public void CenterChildToParent()
        {
            if (transform.childCount == 0)
            {
                Debug.LogError($"Cant Center: {this.name}");
                return;
            }

            if (transform.GetChild(0) is not RectTransform child)
            {
                return;
            }

            child.anchorMin = Vector2.one * .5f;
            child.anchorMax = Vector2.one * .5f;
            child.pivot = Vector2.one * .5f;
            child.anchoredPosition = Vector2.zero;
            child.localScale = Vector3.one;

            Vector2 childSizeDelta = child.sizeDelta;
            _rectTransform!.sizeDelta = childSizeDelta;

            _boxCollider!.size = new Vector3(childSizeDelta.x, childSizeDelta.y, _colliderFilledDepth);

            child.localPosition = Vector3.zero;
        }

        private void OnDestroy()
        {
            _dragAndDropService.UnregisterDragItemReturnedToOrigin(OnDragItemReturned);
            _dragAndDropService = null;
        }
    }
}
