/*
 * Shared base for drag-and-drop schemas. Subclasses implement the pointer and drag handlers and
 * the clear and cancel operations. This class keeps the drag parent passed to Initialize and
 * provides helpers for screen-to-world drag math and for reparenting items. Placing an item in a
 * drop zone raises the input-changed delegate. Returning an item tweens it back and raises the
 * returned-to-origin delegate when the tween completes. Listeners reach both delegates only
 * through the explicit interface properties, which they read and write to add or remove handlers.
 */
using System;
using CYDAVIK.MasteryUtilities.TransformExtensions;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using UnityEngine;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas
{
    public abstract class DragAndDropSchemaBase : IDragAndDropSchema
    {
        /// <summary>
        /// Set only by Initialize. ReturnDragItemToOrigin moves items under this transform for the
        /// length of the return tween, so Initialize must run before any return.
        /// </summary>
        protected Transform _dragParentTransform;

        protected Action<IDragItem, IDropZone> _onInputChanged;
        protected Action<IDragItem> _onDragItemReturnedToOrigin;

        Action<IDragItem, IDropZone> IDragAndDropSchema.OnInputChanged
        {
            get => _onInputChanged;
            set => _onInputChanged = value;
        }

        Action<IDragItem> IDragAndDropSchema.OnDragItemReturnedToOrigin
        {
            get => _onDragItemReturnedToOrigin;
            set => _onDragItemReturnedToOrigin = value;
        }

        public abstract void ClearDropZones(IDropZone[] dropZones, Action onComplete);
        public abstract void CancelActiveDrags(Action onComplete);

        public virtual void Initialize(Transform dragParentTransform, SchemaConfigData schemaConfigData)
        {
            _dragParentTransform = dragParentTransform;
        }

        public abstract void OnDragItemDragBegin(IDragItem dragItem, UnityEngine.EventSystems.PointerEventData pointerEventData);
        public abstract void OnDragItemDrag(IDragItem dragItem, UnityEngine.EventSystems.PointerEventData pointerEventData);

        public abstract void OnDragItemDragEnd(IDragItem dragItem,
            UnityEngine.EventSystems.PointerEventData pointerEventData);

        public abstract void OnDragItemPointerEnter(IDragItem dragItem, UnityEngine.EventSystems.PointerEventData pointerEventData);
        public abstract void OnDragItemPointerExit(IDragItem dragItem, UnityEngine.EventSystems.PointerEventData pointerEventData);
        public abstract void OnDropZonePointerEnter(IDropZone dropZone, UnityEngine.EventSystems.PointerEventData pointerEventData);
        public abstract void OnDropZonePointerExit(IDropZone dropZone, UnityEngine.EventSystems.PointerEventData pointerEventData);
        
        /// <summary>
        /// The depth is the z of the item's position in the camera's screen space.
        /// ScreenToWorldPoint needs that depth to map a 2D pointer back into 3D at the item's
        /// distance.
        /// </summary>
        protected float CalculateDragItemDepthFromCamera(IDragItem dragItem, Vector2 pointerPosition, Camera camera)
        {
            return camera.WorldToScreenPoint(dragItem.Transform.position).z;
        }

        protected Vector3 ConvertScreenPointerPositionToWorldPosition(Vector2 pointerPosition, Camera camera,
            float depth)
        {
            Vector3 vec = new Vector3(pointerPosition.x, pointerPosition.y, depth);
            return camera.ScreenToWorldPoint(vec);
        }

        /// <summary>
        /// Returns the item position minus the pointer's world point at that depth. For example, an
        /// item at (2,0,0) and a pointer at (1,0,0) give (1,0,0). Adding that offset to a later
        /// pointer world point keeps the same grab point under the pointer.
        /// </summary>
        protected Vector3 CalculateCurrentDragOffset(IDragItem dragItem, Vector2 pointerPosition, Camera camera,
            float depth)
        {
            return -(ConvertScreenPointerPositionToWorldPosition(pointerPosition, camera, depth) -
                     dragItem.Transform.position);
        }

        protected void ParentDragItemToDropZone(IDragItem dragItem, IDropZone dropZone)
        {
            // The zone chooses the target transform per item, and listeners are told only after
            // the reparent has happened.
            dragItem.ParentTo(dropZone.GetDropTransform(dragItem));
            _onInputChanged?.Invoke(dragItem, dropZone);
        }

        /// <summary>
        /// Order matters here. The item is moved under the drag parent before tweening toward its
        /// origin parent and local offset. Only when the tween completes is it parented back to the
        /// origin, and then the returned event fires before onComplete.
        /// </summary>
        protected void ReturnDragItemToOrigin(IDragItem dragItem, float tweenTime, Action onComplete = null)
        {
            dragItem.ParentTo(_dragParentTransform);
            dragItem.TweenTo(tweenTime, dragItem.OriginParent, dragItem.OriginLocalOffset, () =>
            {
                ReturnDragItemToOriginParent(dragItem);
                onComplete?.Invoke();
            });
        }

        /// <summary>
        /// Reparents with no tween and raises the returned event. It serves as the tween's
        /// completion step, and a subclass can also call it for an instant return.
        /// </summary>
        protected void ReturnDragItemToOriginParent(IDragItem dragItem)
        {
            dragItem.ParentTo(dragItem.OriginParent);
            _onDragItemReturnedToOrigin?.Invoke(dragItem);
        }
    }
}
