/*
 * Contract for a drag-and-drop behaviour. It is initialized with the transform that dragged items
 * are reparented under, plus an optional config. It then receives pointer events from drag items
 * and drop zones, and reports changes through two callbacks. The clearing methods take completion
 * callbacks because items return to their origin over time rather than at once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using SchemaConfigData = CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData.SchemaConfigData;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas
{
    public interface IDragAndDropSchema
    {
        #region Schema Initialization
        
        void Initialize(Transform dragParentTransform, SchemaConfigData schemaConfigData = null);

        #endregion
        
        #region Schema Events and Callbacks
        
        /// <summary>
        /// The accessor is internal, so only this assembly can subscribe. The raycast schema raises
        /// it on drag begin with the item and the zone it left.
        /// </summary>
        internal Action<IDragItem, IDropZone> OnInputChanged { get; set; }
        
        internal Action<IDragItem> OnDragItemReturnedToOrigin { get; set; }

        #endregion
        
        #region Clearing functions

        void ClearDropZones(IDropZone[] dropZones, Action onComplete);
        
        void CancelActiveDrags(Action onComplete);
        
        #endregion
        
        #region Pointer interaction handling
        
        void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData);

        void OnDragItemDrag(IDragItem dragItem, PointerEventData pointerEventData);

        void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData);

        void OnDragItemPointerEnter(IDragItem dragItem, PointerEventData pointerEventData);

        void OnDragItemPointerExit(IDragItem dragItem, PointerEventData pointerEventData);
        
        void OnDropZonePointerEnter(IDropZone dropZone, PointerEventData pointerEventData);

        void OnDropZonePointerExit(IDropZone dropZone, PointerEventData pointerEventData);
        
        #endregion
    }
}
