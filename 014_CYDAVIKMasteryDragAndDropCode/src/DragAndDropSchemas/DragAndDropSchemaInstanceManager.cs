/*
 * Sits between the registered drag items and drop zones and the active schema. It subscribes its
 * own private handlers to each item's and zone's events and forwards every event to whichever
 * schema is set at that moment, so swapping schemas does not require registering items again. In
 * the other direction, it subscribes to the schema's input-changed and returned-to-origin
 * delegates and relays them to listeners stored here, and those listeners outlive schema changes.
 * Every forward first checks that a schema is set and throws if it is not.
 */
using System;
using System.Reflection;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.Exceptions;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas
{
    internal class DragAndDropSchemaInstanceManager
    {
        private IDragAndDropSchema _dragAndDropSchema;
        private Action<IDragItem, IDropZone> _inputChangedListener;
        private Action<IDragItem> _dragItemReturnedToOriginListener;

        /// <summary>
        /// Swapping unsubscribes from the old schema before subscribing to the new one. The
        /// equality check keeps the same schema from being subscribed twice. Setting null only
        /// detaches.
        /// </summary>
        internal IDragAndDropSchema DragAndDropSchema
        {
            get => _dragAndDropSchema;
            set
            {
                if (_dragAndDropSchema == value)
                    return;

                if (_dragAndDropSchema != null)
                {
                    _dragAndDropSchema.OnInputChanged -= OnInputChanged;
                    _dragAndDropSchema.OnDragItemReturnedToOrigin -= OnDragItemReturnedToOrigin;
                }

                _dragAndDropSchema = value;

                if (_dragAndDropSchema != null)
                {
                    _dragAndDropSchema.OnInputChanged += OnInputChanged;
                    _dragAndDropSchema.OnDragItemReturnedToOrigin += OnDragItemReturnedToOrigin;
                }
            }
        }

        /// <summary>
        /// Removing before adding makes registration idempotent: registering the same delegate
        /// twice still leaves one subscription, so it fires once per event.
        /// </summary>
        public void RegisterInputChangedCallback(Action<IDragItem, IDropZone> callback)
        {
            _inputChangedListener -= callback;
            _inputChangedListener += callback;
        }

        public void RegisterDragItemReturnedToOrigin(Action<IDragItem> callback)
        {
            _dragItemReturnedToOriginListener -= callback;
            _dragItemReturnedToOriginListener += callback;
        }

        /// <summary>
        /// Removing a delegate that was never added leaves the listener list unchanged.
        /// </summary>
        public void UnregisterInputChangedCallback(Action<IDragItem, IDropZone> callback)
        {
            _inputChangedListener -= callback;
        }

        public void UnregisterDragItemReturnedToOrigin(Action<IDragItem> callback)
        {
            _dragItemReturnedToOriginListener -= callback;
        }

        /// <summary>
        /// Raised by the schema. Listeners registered before any schema was set still receive it,
        /// because they are stored on this manager.
        /// </summary>
        private void OnInputChanged(IDragItem dragItem, IDropZone dropZone)
        {
            CheckSchemaState();
            _inputChangedListener?.Invoke(dragItem, dropZone);
        }

        private void OnDragItemReturnedToOrigin(IDragItem dragItem)
        {
            CheckSchemaState();
            _dragItemReturnedToOriginListener?.Invoke(dragItem);
        }

        /// <summary>
        /// The add and remove branches use the same method groups on this instance. Delegates built
        /// from the same method and target compare equal, which lets the remove branch match the
        /// earlier add.
        /// </summary>
        public void RegisterDragItemCallbacks(IDragItem dragItem, bool addCallbacks)
        {
            if (addCallbacks)
            {
                dragItem.RegisterOnDragCallback(OnDragItemDrag);
                dragItem.RegisterOnDragBeginCallback(OnDragItemDragBegin);
                dragItem.RegisterOnDragEndCallback(OnDragItemDragEnd);
                dragItem.RegisterOnPointerEnterCallback(OnDragItemPointerEnter);
                dragItem.RegisterOnPointerExitCallback(OnDragItemPointerExit);
            }
            else
            {
                dragItem.UnregisterOnDragCallback(OnDragItemDrag);
                dragItem.UnregisterOnDragBeginCallback(OnDragItemDragBegin);
                dragItem.UnregisterOnDragEndCallback(OnDragItemDragEnd);
                dragItem.UnregisterOnPointerEnterCallback(OnDragItemPointerEnter);
                dragItem.UnregisterOnPointerExitCallback(OnDragItemPointerExit);
            }
        }

        /// <summary>
        /// Drop zones expose only pointer enter and exit, so only those two forwarders are
        /// attached.
        /// </summary>
        public void RegisterDropZoneCallbacks(IDropZone dropZone, bool addCallbacks)
        {
            if (addCallbacks)
            {
                dropZone.RegisterOnPointerEnterCallback(OnDropZonePointerEnter);
                dropZone.RegisterOnPointerExitCallback(OnDropZonePointerExit);
            }
            else
            {
                dropZone.UnregisterOnPointerEnterCallback(OnDropZonePointerEnter);
                dropZone.UnregisterOnPointerExitCallback(OnDropZonePointerExit);
            }
        }

        /// <summary>
        /// Throws before touching the schema if none is set, so a schema must be registered first.
        /// </summary>
        public void ClearDropZones(IDropZone[] dropZones, Action onComplete)
        {
            CheckSchemaState();
            DragAndDropSchema.ClearDropZones(dropZones, onComplete);
        }

        public void CancelActiveDrags(Action onComplete)
        {
            CheckSchemaState();
            DragAndDropSchema.CancelActiveDrags(onComplete);
        }

        /// <summary>
        /// The forwarders resolve the schema at call time. An item registered under one schema
        /// therefore reports to whichever schema replaced it, and if the schema was unregistered,
        /// the item's next event throws.
        /// </summary>
        private void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            CheckSchemaState();
            DragAndDropSchema.OnDragItemDragBegin(dragItem, pointerEventData);
        }

        private void OnDragItemDrag(IDragItem dragItem, PointerEventData pointerEventData)
        {
            CheckSchemaState();
            DragAndDropSchema.OnDragItemDrag(dragItem, pointerEventData);
        }

        private void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            CheckSchemaState();
            DragAndDropSchema.OnDragItemDragEnd(dragItem, pointerEventData);
        }

        private void OnDragItemPointerEnter(IDragItem dragItem, PointerEventData pointerEventData)
        {
            CheckSchemaState();
            DragAndDropSchema.OnDragItemPointerEnter(dragItem, pointerEventData);
        }

        private void OnDragItemPointerExit(IDragItem dragItem, PointerEventData pointerEventData)
        {
            CheckSchemaState();
            DragAndDropSchema.OnDragItemPointerExit(dragItem, pointerEventData);
        }

        private void OnDropZonePointerEnter(IDropZone dropZone, PointerEventData pointerEventData)
        {
            CheckSchemaState();
            DragAndDropSchema.OnDropZonePointerEnter(dropZone, pointerEventData);
        }

        private void OnDropZonePointerExit(IDropZone dropZone, PointerEventData pointerEventData)
        {
            CheckSchemaState();
            DragAndDropSchema.OnDropZonePointerExit(dropZone, pointerEventData);
        }

        /// <summary>
        /// The exception message carries this manager's type name, obtained through reflection, not
        /// the name of the calling method.
        /// </summary>
        private void CheckSchemaState()
        {
            if (DragAndDropSchema == null)
                throw new DragAndDropServiceNullSchemaException(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        }
    }
}
