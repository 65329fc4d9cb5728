/*
 * Holds at most one dragged token and tells registered listeners when a token is added or removed.
 * AddDragItem replaces the held token, hands the previous one back to the caller and caches the
 * token's ElkoninBlurtAnchor for the controllers' checks. RemoveDragItem clears that state only
 * for the token the zone is holding.
 */
using System;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.WordLayouts.Widgets.Elkonin.BlurtComponents;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.Elkonin
{
    public class ElkoninDropZone : DropZoneBase
    {
        public ElkoninBlurtAnchor CurrentBlurtAnchor { get; private set; }

        private IDragItem _currentDragItem = null;
        private event Action<IDragItem> _onAdd;
        private event Action<IDragItem> _onRemove;

        public void RegisterOnAdd(Action<IDragItem> listener)
        {
            _onAdd += listener;
        }

        public void RegisterOnRemove(Action<IDragItem> listener)
        {
            _onRemove += listener;
        }

        /// <summary>
        /// State is updated before _onAdd fires, so listeners already see this zone holding the new
        /// item. The returned previous item, which is null when the zone was empty, is left for the
        /// caller to move away.
        /// </summary>
        public override IDragItem AddDragItem(IDragItem dragItem)
        {
            var previousItem = _currentDragItem;

            _currentDragItem = dragItem;
            dragItem.SetCurrentDropZone(this);
            CurrentBlurtAnchor = dragItem.Transform.GetComponent<ElkoninBlurtAnchor>();
            
            _onAdd?.Invoke(dragItem);

            return previousItem;
        }

        /// <summary>
        /// _onRemove fires for any non-null item, even one this zone is not holding, but the slot
        /// is cleared only when the item matches the held one.
        /// </summary>
        public override void RemoveDragItem(IDragItem dragItem)
        {
            if (dragItem != null)
            {
                _onRemove?.Invoke(dragItem);
            }
            if (_currentDragItem == dragItem)
            {
                dragItem.SetCurrentDropZone(null);
                _currentDragItem = null;
                CurrentBlurtAnchor = null;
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

        public override IDragItem[] GetDragItems()
        {
            return _currentDragItem == null ? Array.Empty<IDragItem>() : new[] { _currentDragItem };
        }

        protected override bool CheckIfFull()
        {
            return (_currentDragItem != null);
        }
    }
}
