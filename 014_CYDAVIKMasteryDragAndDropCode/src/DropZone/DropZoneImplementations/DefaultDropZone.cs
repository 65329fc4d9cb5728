/*
 * Single-slot drop zone: adding an item replaces whatever it held and returns the previous
 * occupant, and every item is placed at the one drop transform set in Init.
 */
using System;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DropZone.DropZoneImplementations
{
    public class DefaultDropZone : DropZoneBase
    {
        private IDragItem _currentDragItem;

        /// <summary>
        /// The replaced item's CurrentDropZone is not cleared here.
        /// </summary>
        public override IDragItem AddDragItem(IDragItem dragItem)
        {
            var oldItem = _currentDragItem;
            _currentDragItem = dragItem;

            dragItem.SetCurrentDropZone(this);
            return oldItem;
        }

        /// <summary>
        /// Only the current occupant is removed; any other item is ignored and keeps its
        /// CurrentDropZone.
        /// </summary>
        public override void RemoveDragItem(IDragItem dragItem)
        {
            if (_currentDragItem == dragItem)
            {
                dragItem.SetCurrentDropZone(null);
                _currentDragItem = null;
            }
        }
        
        protected override void OnInit()
        {
            DropZoneDataCheck<DropZoneData>();
        }

        public override Transform GetDropTransform(IDragItem dragItem)
        {
            return _dropTransform;
        }

        /// <summary>
        /// Returns an empty array rather than null when nothing is held.
        /// </summary>
        public override IDragItem[] GetDragItems()
        {
            if (_currentDragItem == null)
            {
                return Array.Empty<IDragItem>();
            }

            return new[] {_currentDragItem};
        }

        protected override bool CheckIfFull()
        {
            return _currentDragItem != null;
        }
    }
}
