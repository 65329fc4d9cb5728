/*
 * Drop zone that holds at most one drag item and keeps TileAnchor pointed at the WCTileAnchor on
 * that item. Adding while occupied swaps the new item in and returns the displaced one. Removing
 * the held item strips the tile's text to letters and lowercases it before clearing both
 * references.
 */
using System;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.WordLayouts.TileComponents.DropZones;
using CYDAVIK.WordLayouts.Utilities;
using UnityEngine;

namespace CYDAVIK.WordLayouts.TileComponents.WordCompleter
{
    public class WCTileDropzone : DropZoneBase
    {
        public WCTileAnchor TileAnchor { get; private set; }
        
        /// <summary>
        /// The empty delegate default means the event can be raised without a null check.
        /// </summary>
        public event Action<TileDropzone> HierarchyChangedEvent = delegate {};

        [SerializeField] 
        private float _colliderFilledDepth = 0.1f;
        
        private IDragItem _currentDragItem;

        private BoxCollider2D _boxCollider;
        private RectTransform _rectTransform;
        private Vector2 _startingSize;
        private float _colliderStartingDepth;

        /// <summary>
        /// Checks that the zone's data is a DropZoneData and caches the collider.
        /// </summary>
        protected override void OnInit()
        {
            DropZoneDataCheck<DropZoneData>();
            _boxCollider = GetComponent<BoxCollider2D>();
        }

        /// <summary>
        /// Returns null when the zone was empty. When it was occupied, the new item takes its place
        /// and the old one is returned. This method does not call SetCurrentDropZone on the
        /// displaced item.
        /// </summary>
        public override IDragItem AddDragItem(IDragItem dragItem)
        {
            if (_currentDragItem == null)
            {
                TileAnchor = dragItem.Transform.GetComponent<WCTileAnchor>();
                _currentDragItem = dragItem;
                _currentDragItem.SetCurrentDropZone(this);
            }
            else
            {
                TileAnchor = dragItem.Transform.GetComponent<WCTileAnchor>();
                var previousDragItem = _currentDragItem;
                _currentDragItem = dragItem;
                _currentDragItem.SetCurrentDropZone(this);
                return previousDragItem;
            }
            return null;
        }
        
        /// <summary>
        /// Adds the item, then reparents it to this zone at local zero. Any item displaced by
        /// AddDragItem is discarded here.
        /// </summary>
        public void MoveToDropzone(IDragItem dragItem)
        {
            AddDragItem(dragItem);
            dragItem.Transform.SetParent(transform);
            dragItem.Transform.localPosition = Vector3.zero;
        }
        
        public override void RemoveDragItem(IDragItem dragItem)
        {
            // Only the held item can be removed, so a late remove for an older item cannot clear a
            // newer occupant.
            if (_currentDragItem != dragItem)
            {
                return;
            }

            if (TileAnchor != null)
            {
                // RemoveSpecialCharacters keeps ASCII letters, underscore and apostrophe. For
                // example, "Ca-t!" becomes "Cat" and then "cat".
                TileAnchor.InstancedTile.Text = TileAnchor.InstancedTile.Text.RemoveSpecialCharacters().ToLower();
            }

            dragItem.SetCurrentDropZone(null);
            _currentDragItem = null;
            TileAnchor = null;
        }

        public override Transform GetDropTransform(IDragItem dragItem)
        {
            return _dropTransform;
        }
        
        public override IDragItem[] GetDragItems()
        {
            // An empty zone yields an empty array, never null.
            if (_currentDragItem == null)
                return new IDragItem[0];

            return new []{_currentDragItem};
        }

        protected override bool CheckIfFull()
        {
            return _currentDragItem != null;
        }
    }
}
