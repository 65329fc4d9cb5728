/*
 * A single-slot drop zone that holds at most one drag item and replaces the held item instead of
 * rejecting a newcomer. Each add and removal is reported through its two events, and every item
 * uses the same drop transform.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone.DropZoneImplementations;
using System;
using UnityEngine;

#nullable enable

namespace CYDAVIK.WordLayouts.TileComponents.DropZones
{
    internal sealed class ExtendedDropzone : DefaultDropZone
    {
        internal event Action<IDropZone, IDragItem> DragItemAddedEvent = (dropzone, dragItem) => { };
        internal event Action<IDropZone, IDragItem> DragItemRemovedEvent = (dropzone, dragItem) => { };

        private IDragItem? _currentDragItem = null;

        /// <summary>
        /// Always accepts: the new item takes the slot, and the item held before, or null, is
        /// returned to the caller.
        /// </summary>
        public override IDragItem? AddDragItem(IDragItem dragItem)
        {
            IDragItem? priorDragItem = _currentDragItem;

            _currentDragItem = dragItem;
            _currentDragItem.SetCurrentDropZone(this);

            DragItemAddedEvent?.Invoke(this, dragItem);

            return priorDragItem;
        }

        public override void RemoveDragItem(IDragItem dragItem)
        {
            // Removing an item that is not the current one does nothing and raises no event.
            if (_currentDragItem != dragItem)
            {
                return;
            }

            dragItem.SetCurrentDropZone(null);
            _currentDragItem = null;

            DragItemRemovedEvent?.Invoke(this, dragItem);
        }

        protected override void OnInit()
        {
            DropZoneDataCheck<DropZoneData>();
        }

        public override Transform GetDropTransform(IDragItem dragItem)
        {
            return _dropTransform;
        }
        public override IDragItem[] GetDragItems()
        {
            if (_currentDragItem == null)
            {
                return new IDragItem[0];
            }

            return new IDragItem[] { _currentDragItem };
        }

        /// <summary>
        /// Full whenever an item is held, matching the one-element array that GetDragItems returns.
        /// </summary>
        protected override bool CheckIfFull()
        {
            return _currentDragItem != null;
        }
    }
}
