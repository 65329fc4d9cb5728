/*
 * Base for drop zones. Init stores the zone's data and drop transform, then calls the subclass's
 * OnInit. Subclasses supply item storage through AddDragItem, RemoveDragItem, GetDragItems,
 * GetDropTransform and CheckIfFull. Pointer enter and exit events pass through an Interactable
 * gate to registered listener delegates.
 */
using System;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.Exceptions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DropZone
{
    public abstract class DropZoneBase : MonoBehaviour,
        IDropZone,
        IPointerEnterHandler,
        IPointerExitHandler
    {
        /// <summary>
        /// Format string with one placeholder for the zone name; the color tags are Unity rich text
        /// for the console.
        /// </summary>
        protected const string WarningInvalidAnswer = "Can't get an answer if the drop zone <color=lime>{0}</color> doesn't have a valid answer, returning an empty string.";
        
        private DropZoneListener _pointerEnterListener;
        private DropZoneListener _pointerExitListener;
        
        protected DropZoneData _dropZoneData;
        protected Transform _dropTransform;
        
        protected abstract void OnInit();

        public abstract Transform GetDropTransform(IDragItem dragItem);
        public abstract IDragItem AddDragItem(IDragItem dragItem);
        public abstract void RemoveDragItem(IDragItem dragItem);
        protected abstract bool CheckIfFull();
        public abstract IDragItem[] GetDragItems();

        public String Name => gameObject.name;
        public Boolean Interactable { get; set; }

        /// <summary>
        /// A null dropZoneData becomes a default DropZoneData, and a null dropTransform falls back
        /// to this object's own transform, so both are set when OnInit runs.
        /// </summary>
        public void Init(DropZoneData dropZoneData, Transform dropTransform)
        {
            _dropZoneData = dropZoneData ?? new DropZoneData();
            _dropTransform = dropTransform != null ? dropTransform : transform;

            OnInit();
        }
        
        /// <summary>
        /// Requires an exact type match, so a derived data type passed to a zone that checks for
        /// its base type still throws.
        /// </summary>
        protected void DropZoneDataCheck<TDropZoneData>() where TDropZoneData : DropZoneData
        {
            if (_dropZoneData == null)
            {
                throw new NullDropZoneDataException();
            }

            if (_dropZoneData.GetType() != typeof(TDropZoneData))
            {
                throw new DropZoneDataTypeMismatchException(GetType(), _dropZoneData.GetType(), typeof(TDropZoneData));
            }
        }

        public Int32 DropSetId => _dropZoneData.DropSetId;
        /// <summary>
        /// Recomputed by CheckIfFull on every read, never cached.
        /// </summary>
        public Boolean IsFull => CheckIfFull();
        
        /// <summary>
        /// Remove-then-add keeps each listener registered once.
        /// </summary>
        public void RegisterOnPointerEnterCallback(DropZoneListener callback)
        {
            _pointerEnterListener -= callback;
            _pointerEnterListener += callback;
        }

        public void RegisterOnPointerExitCallback(DropZoneListener callback)
        {
            _pointerExitListener -= callback;
            _pointerExitListener += callback;
        }

        public void UnregisterOnPointerEnterCallback(DropZoneListener callback)
        {
            _pointerEnterListener -= callback;
        }

        public void UnregisterOnPointerExitCallback(DropZoneListener callback)
        {
            _pointerExitListener -= callback;
        }

        /// <summary>
        /// Events are ignored while Interactable is false.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (Interactable)
            {
                _pointerEnterListener?.Invoke(this, eventData);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (Interactable)
            {
                _pointerExitListener?.Invoke(this, eventData);
            }
        }
    }
}
