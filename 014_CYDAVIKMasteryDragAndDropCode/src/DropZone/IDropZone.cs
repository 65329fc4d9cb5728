/*
 * Describes a zone that receives drag items: set up from data and a drop transform, it reports its
 * set id and whether it is full, picks a landing transform per item, and keeps a list of held
 * items.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DropZone
{
    /// <summary>
    /// Passes the zone raising the event, with Unity's pointer data, to enter and exit listeners.
    /// </summary>
    public delegate void DropZoneListener(IDropZone dropZone, PointerEventData pointerEventData);

    public interface IDropZone
    {
        string Name { get; }
        bool Interactable { get; set; }

        void Init(DropZoneData dropZoneData, Transform dropTransform);
        Transform GetDropTransform(IDragItem dragItem);

        int DropSetId { get; }
        bool IsFull { get; }

        void RegisterOnPointerEnterCallback(DropZoneListener callback);
        void RegisterOnPointerExitCallback(DropZoneListener callback);
        void UnregisterOnPointerEnterCallback(DropZoneListener callback);
        void UnregisterOnPointerExitCallback(DropZoneListener callback);

        IDragItem[] GetDragItems();
        IDragItem AddDragItem(IDragItem dragItem);
        void RemoveDragItem(IDragItem dragItem);
    }
}
