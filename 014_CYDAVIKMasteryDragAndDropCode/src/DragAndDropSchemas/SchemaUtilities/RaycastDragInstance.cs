/*
 * Holds one pointer's drag: the dragged item, the hovered drop zone, the depth and offset set at
 * begin, and the pointer's start position. Construction attaches a BeginDragReactiveTweener to the
 * item and picks the collider enabler from the item's collider type. The schema then feeds it
 * positions on each drag frame and hover changes from drop zones, and asks it at release whether
 * the drop is valid. Dispose destroys the tweener and drops all references, so callers must copy
 * anything they still need first.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.SchemaUtilities
{
    internal class RaycastDragInstance : IDisposable
    {
        public IDragItem ActiveDragItem { get; private set; }
        
        public IDropZone HoveredDropZone { get; private set; }

        public float DragItemDepth { get; private set; }

        public int PointerId { get; private set; }

        /// <summary>
        /// This is the screen position of the pointer when this drag starts.
        /// </summary>
        public Vector2? StartingPointerPosition { get; private set; }

        private IDragItemColliderEnabler _dragItemColliderEnabler;

        private BeginDragReactiveTweener _beginDragReactiveTweener;

        /// <summary>
        /// Added to every target position, both for the start target and on each drag frame.
        /// </summary>
        private Vector3 _dragOffset;

        public Vector3 CalculateCurrentDragItemPosition(Vector3 expectedDragPosition)
        {
            return _beginDragReactiveTweener.UpdateTargetPosition(expectedDragPosition + _dragOffset);
        }
        
        public RaycastDragInstance(int pointerId,
            IDragItem dragItem,
            Vector3 dragOffset,
            Vector3 startingTransformTarget,
            Vector2 startingPointerPosition,
            float dragItemDepth,
            float tweenTime)
        {
            PointerId = pointerId;
            ActiveDragItem = dragItem;
            StartingPointerPosition = startingPointerPosition;
            _dragOffset = dragOffset;
            DragItemDepth = dragItemDepth;

            // The tween starts from the item's current position and aims at the start target plus
            // the offset.
            _beginDragReactiveTweener = dragItem.Transform.gameObject.AddComponent<BeginDragReactiveTweener>();
            _beginDragReactiveTweener.Init(tweenTime, startingTransformTarget + dragOffset);

            // Any value other than 3D or 2D, including unlisted ones, uses the UI graphic enabler.
            switch (dragItem.DragDropColliderType)
            {
                case DragDropColliderType.Collider_3D:
                    _dragItemColliderEnabler = new DragItemColliderEnabler3D(dragItem.Transform.gameObject);
                    break;
                case DragDropColliderType.Collider_2D:
                    _dragItemColliderEnabler = new DragItemColliderEnabler2D(dragItem.Transform.gameObject);
                    break;
                case DragDropColliderType.Collider_UIGraphic:
                default:
                    _dragItemColliderEnabler = new DragItemColliderEnablerUiGraphic(dragItem.Transform.gameObject);
                    break;
            }
        }

        private void CleanUpBeginDragTweener()
        {
            // Object.Destroy removes the component at the end of the frame, not immediately.
            UnityEngine.Object.Destroy(_beginDragReactiveTweener);
            _beginDragReactiveTweener = null;
        }

        /// <summary>
        /// Checks for the drag end canceling circumstances, and attempts to set a valid HoveredDropZone if we have none set already.
        /// </summary>
        /// <param name="dragItem">The DragItem for whom this drag instance references</param>
        /// <returns>true if the recieved dragItem plays valid for our known ActiveDragItem, and the HoveredDropZone is valid.</returns>
        public bool CheckDragInstanceOnRelease(IDragItem dragItem, PointerEventData pointerEventData, bool canReplace)
        {
            // If no pointer enter registered a zone, the release raycasts under the pointer
            // instead. It adopts the first hit that has an IDropZone on it or on a parent, and
            // calls OnPointerEnter when that zone is a DropZoneBase.
            if (HoveredDropZone == null)
            {
                var raycasts = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerEventData, raycasts);
                foreach (var raycastResult in raycasts)
                {
                    var dropZone = raycastResult.gameObject.GetComponentInParent<IDropZone>();
                    if (dropZone != null)
                    {
                        (dropZone as DropZoneBase)?.OnPointerEnter(pointerEventData);
                        HoveredDropZone = dropZone;
                        break;
                    }
                }
            }
            
            // True only for the same item, with a zone found, with the pointer moved from its
            // start, and with room in the zone or replacement allowed. A press and release on the
            // same pixel gives false, so a plain click sends the item back.
            return (ActiveDragItem == dragItem) && HoveredDropZone != null 
                && (StartingPointerPosition.HasValue && StartingPointerPosition.HasValue && StartingPointerPosition.GetValueOrDefault() != pointerEventData.position)
                && (canReplace || !HoveredDropZone.IsFull);
        }

        public void OnDropZoneHoverStateChanged(IDropZone dropZone)
        {
            HoveredDropZone = dropZone;
        }

        public void EnableColliders(bool enable)
        {
            _dragItemColliderEnabler.EnableColliders(enable);
        }

        public void Dispose()
        {
            // Once cleared, later reads of ActiveDragItem or HoveredDropZone return null.
            ActiveDragItem = null;
            HoveredDropZone = null;
            StartingPointerPosition = null;
            _dragItemColliderEnabler = null;

            if (_beginDragReactiveTweener != null)
            {
                CleanUpBeginDragTweener();
            }
        }
    }
}
