/*
 * Drag-and-drop rules for the word breaker widget: a dragged item is rescaled, follows the pointer
 * horizontally while its height stays fixed at the y it had when the drag began, and has its
 * colliders turned off for the duration. One drag at a time is tracked in _activeDragItem,
 * together with the collider enabler, pointer offset and camera depth set up in
 * OnDragItemDragBegin. DragEnd and CancelActiveDrags both restore scale and colliders and clear
 * this state, and only cancelling also tweens the item back to its origin. Drop zones get no hover
 * feedback and ClearDropZones changes nothing.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.SchemaUtilities;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using UnityEngine;
using UnityEngine.EventSystems;
using Data = CYDAVIK.Mastery.DragAndDrop.Code.Data;

namespace CYDAVIK.WordLayouts.Widgets.WordBreaker
{
    public class WorkBreakerDragAndDropSchema : DragAndDropSchemaBase
    {
        private WordBreakerDragAndDropSchemaConfigData _wordBreakerDragAndDropSchemaConfigData;

        private const string WarningMismatchingSchemaConfigData = "Mismatching <color=lime>SchemaConfigData</color> passed to Initialize for <color=lime>WorkBreakerDragAndDropSchema</color>" +
                                                                  " It should be of type <color=lime>WorkBreakerDragAndDropSchemaConfigData</color>";
        
        private IDragItem _activeDragItem;
        private IDragItemColliderEnabler _dragItemColliderEnabler;
        private Vector3 _dragOffset;
        private float _dragItemDepth;
        private float _dragItemLockedYPos;

        /// <summary>
        /// base.Initialize runs first; a null config or one of another type falls back to a default
        /// WordBreakerDragAndDropSchemaConfigData, and only the wrong-type case logs a warning.
        /// </summary>
        public override void
            Initialize(Transform dragParentTransform, Data.SchemaConfigData.SchemaConfigData schemaConfigData)
        {
            base.Initialize(dragParentTransform, schemaConfigData);

            if (schemaConfigData == null)
            {
                _wordBreakerDragAndDropSchemaConfigData = new WordBreakerDragAndDropSchemaConfigData();
            }
            else
            {
                _wordBreakerDragAndDropSchemaConfigData = schemaConfigData as WordBreakerDragAndDropSchemaConfigData;
                if (_wordBreakerDragAndDropSchemaConfigData == null)
                {
                    _wordBreakerDragAndDropSchemaConfigData = new WordBreakerDragAndDropSchemaConfigData();
                    Debug.LogWarning(WarningMismatchingSchemaConfigData);
                }
            }
        }


        /// <summary>
        /// Leaves the zones as they are and reports completion at once.
        /// </summary>
        public override void ClearDropZones(IDropZone[] dropZones, System.Action onComplete)
        {
            onComplete?.Invoke();
        }

        /// <summary>
        /// onComplete is invoked once the return tween finishes when a drag is active; with no
        /// active drag it is called at once.
        /// </summary>
        public override void CancelActiveDrags(System.Action onComplete)
        {
            System.Action onCancelComplete = () =>
            {
                onComplete?.Invoke();
            };
            
            if (_activeDragItem != null)
            {
                // The reference is kept locally because ClearDragState nulls _activeDragItem and
                // the enabler before the tweens start.
                var dragItem = _activeDragItem;
                dragItem.Interactable = true;
                _dragItemColliderEnabler?.EnableColliders(true);
                ClearDragState();
                dragItem.TweenScale(_wordBreakerDragAndDropSchemaConfigData.TweenTime,
                    _wordBreakerDragAndDropSchemaConfigData.DefaultScale);
                ReturnDragItemToOrigin(dragItem, _wordBreakerDragAndDropSchemaConfigData.TweenTime, onCancelComplete);
            }
            else
            {
                onCancelComplete();
            }
        }


        public override void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _activeDragItem = dragItem;
            // Picks the collider enabler by the item's collider type; the UI graphic enabler
            // covers both its own type and any unlisted one.
            switch (dragItem.DragDropColliderType)
            {
                case Data.DragDropColliderType.Collider_3D:
                    _dragItemColliderEnabler = new DragItemColliderEnabler3D(dragItem.Transform.gameObject);
                    break;
                
                case Data.DragDropColliderType.Collider_2D:
                    _dragItemColliderEnabler = new DragItemColliderEnabler2D(dragItem.Transform.gameObject);
                    break;
                
                case Data.DragDropColliderType.Collider_UIGraphic:
                default:
                    _dragItemColliderEnabler = new DragItemColliderEnablerUiGraphic(dragItem.Transform.gameObject);
                    break;
            }


            // Recorded once so every later drag frame pins the item to this world height.
            _dragItemLockedYPos = _activeDragItem.Transform.position.y;
            
            dragItem.TweenScale(_wordBreakerDragAndDropSchemaConfigData.TweenTime,
                _wordBreakerDragAndDropSchemaConfigData.DragScale);


            // Depth is computed once per drag so each pointer conversion projects onto the same
            // plane.
            _dragItemDepth = CalculateDragItemDepthFromCamera(dragItem, pointerEventData.position,
                pointerEventData.pressEventCamera);
            // Either keeps the gap between pointer and item from where it was grabbed, or uses the
            // item's own preset offset.
            if (_wordBreakerDragAndDropSchemaConfigData.DragItemsFromInitialPointerPosition)
            {
                _dragOffset = CalculateCurrentDragOffset(dragItem, pointerEventData.position,
                    pointerEventData.pressEventCamera, _dragItemDepth);
            }
            else
            {
                _dragOffset = dragItem.DragOffset;
            }


            _dragItemColliderEnabler.EnableColliders(false);

            // Moving at once places the item under the pointer on the same frame the drag starts.
            OnDragItemDrag(dragItem, pointerEventData);
        }

        public override void OnDragItemDrag(IDragItem dragItem, PointerEventData pointerEventData)
        {
            if (_activeDragItem != null)
            {
                // Pointer converted to world at the stored depth plus the offset, then y is
                // overwritten: pointer world (2, 3, 5) with offset (-0.5, 0.2, 0) and locked y 1
                // gives (1.5, 1, 5).
                var dragPosition = ConvertScreenPointerPositionToWorldPosition(pointerEventData.position,
                    pointerEventData.pressEventCamera, _dragItemDepth) + _dragOffset;
                dragPosition.y = _dragItemLockedYPos;
                dragItem.MoveTo(dragPosition);
            }
        }

        public override void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // Ignores the end of any drag other than the tracked one; this method does not move
            // the item.
            if (_activeDragItem != null && _activeDragItem == dragItem)
            {
                _activeDragItem.Interactable = true;
                dragItem.TweenScale(_wordBreakerDragAndDropSchemaConfigData.TweenTime,
                    _wordBreakerDragAndDropSchemaConfigData.DefaultScale);
                _dragItemColliderEnabler.EnableColliders(true);
                ClearDragState();
            }
        }

        public override void OnDragItemPointerEnter(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // Skips the item being dragged so it keeps its drag scale.
            if (_activeDragItem != dragItem)
            {
                dragItem.TweenScale(_wordBreakerDragAndDropSchemaConfigData.TweenTime,
                    _wordBreakerDragAndDropSchemaConfigData.HoverScale);
            }
        }

        public override void OnDragItemPointerExit(IDragItem dragItem, PointerEventData pointerEventData)
        {
            if (_activeDragItem != dragItem)
            {
                dragItem.TweenScale(_wordBreakerDragAndDropSchemaConfigData.TweenTime,
                    _wordBreakerDragAndDropSchemaConfigData.DefaultScale);
            }
        }

        public override void OnDropZonePointerEnter(IDropZone dropZone, PointerEventData pointerEventData)
        {
        }

        public override void OnDropZonePointerExit(IDropZone dropZone, PointerEventData pointerEventData)
        {
        }

        /// <summary>
        /// Depth and locked y are not reset here; the next drag begin overwrites them.
        /// </summary>
        private void ClearDragState()
        {
            _activeDragItem = null;
            _dragOffset = Vector3.zero;
            _dragItemColliderEnabler = null;
        }
    }
}
