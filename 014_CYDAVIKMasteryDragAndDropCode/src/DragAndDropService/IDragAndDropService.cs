/*
 * Declares the public entry point for drag and drop. It covers registering one schema with its
 * drag parent and config, toggling interactability, and subscribing to input-change and
 * return-to-origin callbacks. It also covers registering drag items and drop zones singly or as
 * arrays, and bulk operations that unregister everything, check whether all zones are filled,
 * return placed items, or cancel drags. The completion callbacks on the last two are optional.
 */
using System;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using UnityEngine;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService
{
    public interface IDragAndDropService
    {
        #region Schema Registration
        
        /// <summary>
        /// The schema is chosen by type parameter, constrained to IDragAndDropSchema, and its
        /// config may be omitted.
        /// </summary>
        void RegisterDragAndDropSchema<TDragAndDropSchema>(Transform dragParentTransform, Data.SchemaConfigData.SchemaConfigData schemaConfigData = null)
            where TDragAndDropSchema : IDragAndDropSchema;
        
        void UnregisterDragAndDropSchema();
        
        #endregion

        #region Schema Data and Access
        
        bool Interactable { get; set; }
        
        #endregion
        
        #region Subscriber Callbacks

        void RegisterInputChangedCallback(Action<IDragItem, IDropZone> callback);

        void RegisterDragItemReturnedToOrigin(Action<IDragItem> callback);

        void UnregisterInputChangedCallback(Action<IDragItem, IDropZone> callback);

        void UnregisterDragItemReturnedToOrigin(Action<IDragItem> callback);
        
        #endregion

        #region Drag Item Management

        /// <summary>
        /// TDragItemType must derive from DragItemBase; overwrittenDragItemData is optional and
        /// defaults to null.
        /// </summary>
        IDragItem RegisterDragItem<TDragItemType>(GameObject dragItemGameObject, string dragAnswer, DragItemData overwrittenDragItemData = null) where TDragItemType : DragItemBase;

        IDragItem[] RegisterDragItems<TDragItemType>(GameObject[] dragItemGameObjects, string[] dragAnswers, DragItemData overwrittenDragItemData = null) where TDragItemType : DragItemBase;

        void UnregisterDragItem(IDragItem dragItem);

        void UnregisterDragItems(IDragItem[] dragItems);

        #endregion

        #region Drop Zone Management

        /// <summary>
        /// dropZoneData must be given while dropTransform is optional; TDropZoneType must derive
        /// from DropZoneBase.
        /// </summary>
        IDropZone RegisterDropZone<TDropZoneType>(GameObject dropZoneGameObject, DropZoneData dropZoneData, Transform dropTransform = null) where TDropZoneType : DropZoneBase;

        IDropZone[] RegisterDropZones<TDropZoneType>(GameObject[] dropZoneGameObjects, DropZoneData dropZoneData, Transform[] dropTransforms = null) where TDropZoneType : DropZoneBase;
        
        void UnregisterDropZone(IDropZone dropZone);

        void UnregisterDropZones(IDropZone[] dropZones);
        
        #endregion

        #region Master Management Functions
        
        void UnregisterAllDragComponents();

        bool AllRegisteredDropZonesFilled();

        void ReturnPlacedDragItemsToOrigin(Action onComplete = null);

        void CancelActiveDrags(Action onComplete = null);
        
        #endregion
    }
}
