/*
 * Declares what a draggable item offers: a name, an answer value passed to Init with its data,
 * interactivity, its origin parent and offsets, the drop zone it sits in, instant and tweened
 * movement, and paired register and unregister calls for drag and pointer events.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragItem
{
    public interface IDragItem
    {
        string Name { get; }
        bool Interactable { get; set; }
        string Value { get; }
        
        Transform Transform { get; }
        Vector3 OriginLocalOffset { get; }
        Vector3 DragOffset { get; }
        Transform OriginParent { get; }
        IDropZone CurrentDropZone { get; }
        void SetCurrentDropZone(IDropZone dropZone);

        /// <summary>
        /// Has the same type as IDropZone.DropSetId, so an item's set number can be compared with a
        /// zone's.
        /// </summary>
        int DropSetId { get; }
        DragDropColliderType DragDropColliderType { get; }

        void Init(DragItemData dragItemData, string answer);
        void ParentTo(Transform transform);
        void MoveTo(Vector3 worldPosition);
        void TweenTo(float durationSeconds, Transform target, Action onComplete = null);
        /// <summary>
        /// Like the overload above but also takes an offset; onComplete defaults to null in both.
        /// </summary>
        void TweenTo(float durationSeconds, Transform target, Vector3 offset, Action onComplete = null);
        void TweenScale(float durationSeconds, float newScale, Action onComplete = null);

        void RegisterOnDragBeginCallback(DragItemListener callback);
        void RegisterOnDragCallback(DragItemListener callback);
        void RegisterOnDragEndCallback(DragItemListener callback);
        void RegisterOnPointerEnterCallback(DragItemListener callback);
        void RegisterOnPointerExitCallback(DragItemListener callback);
        /// <summary>
        /// Each Unregister call mirrors a Register call above and takes the same callback to remove
        /// it.
        /// </summary>
        void UnregisterOnDragBeginCallback(DragItemListener callback);
        void UnregisterOnDragCallback(DragItemListener callback);
        void UnregisterOnDragEndCallback(DragItemListener callback);
        void UnregisterOnPointerEnterCallback(DragItemListener callback);
        void UnregisterOnPointerExitCallback(DragItemListener callback);
    }
}
