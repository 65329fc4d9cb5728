/*
 * Drives drag-and-drop for the sorting widget: a drag lifts a SortingDraggable out of its dropzone
 * and makes it follow the pointer. On release the item lands in the hovered zone, goes back to the
 * zone it came from, or tweens home. Dropzone pointer enter and exit track the hover target, and
 * the drag fields hold the state of the single active drag until ClearDragState resets them. A
 * polling loop started at drag begin cancels a drag that outlives a mouse-button release.
 * ClearDropZones and CancelActiveDrags return items through ReturnDragItemToOrigin and report
 * completion through callbacks.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.SchemaUtilities;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;


namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingDragAndDropSchema : DragAndDropSchemaBase
    {
        private SortingRaycastSchemaConfiguration _schemaConfiguration;
        
        private const string WarningMismatchingSchemaConfigData =
            "Mismatching <color=lime>SchemaConfigData</color> passed to Initialize for <color=lime>SortingDragAndDropSchema</color> It should be of type"
            + " <color=lime>SortingDragAndDropSchemaData</color>";

        #region Class Methods

        /// <summary>
        /// A null config falls back to defaults without a message; a config of another type also
        /// falls back to defaults but logs a warning.
        /// </summary>
        public override void Initialize(Transform dragParentTransform, SchemaConfigData schemaConfigData)
        {
            base.Initialize(dragParentTransform, schemaConfigData);
            if (schemaConfigData == null)
            {
                _schemaConfiguration = new SortingRaycastSchemaConfiguration();
                return;
            }
            _schemaConfiguration = schemaConfigData as SortingRaycastSchemaConfiguration;
            if (_schemaConfiguration == null)
            {
                _schemaConfiguration = new SortingRaycastSchemaConfiguration();
                Debug.LogWarning(WarningMismatchingSchemaConfigData);
            }
        }

        public override void ClearDropZones(IDropZone[] dropZones, Action onComplete)
        {
            List<SortingDraggable> currentDraggables = new List<SortingDraggable>();
            // Each entry is cast to SortingDropzone, so any other IDropZone in the array throws
            // InvalidCastException.
            foreach (SortingDropzone dropzone in dropZones)
            {
                currentDraggables.AddRange(dropzone.RemoveAllDraggables());
            }
            
            // With no draggables, no callback runs, so onComplete is called once the zones are organized.
            int targetCount = currentDraggables.Count;
            int count = 0;
            foreach (SortingDraggable draggable in currentDraggables)
            {
                draggable.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DefaultScale);
                var tempDraggable = draggable;
                // Each return callback hides its item and bumps the shared counter. With three
                // items, onComplete fires when the third callback brings count to 3.
                ReturnDragItemToOrigin(draggable, _schemaConfiguration.TweenTime, () =>
                {
                    tempDraggable.Hide(true);
                    
                    count += 1;
                    if (count >= targetCount) onComplete?.Invoke();
                });
            }
            // Zones are organized as soon as their items are pulled, without waiting for the
            // return tweens to finish.
            foreach (SortingDropzone dropzone in dropZones)
            {
                dropzone.Organize();
            }
            if (targetCount == 0) onComplete?.Invoke();
        }

        /// <summary>
        /// onComplete runs once the active drag has returned, or at once when no drag is active.
        /// </summary>
        public override void CancelActiveDrags(Action onComplete)
        {
            Action callback = () => onComplete?.Invoke();
            // ForceReset notifies registered listeners, then colliders come back on and the scale
            // is restored. Drag state is cleared at once, not after the return tween.
            if (_activeDragItem != null)
            {
                ((SortingDraggable)_activeDragItem).ForceReset();
                _dragItemColliderEnabler.EnableColliders(true);
                _activeDragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DefaultScale);
                ReturnDragItemToOrigin(_activeDragItem, _schemaConfiguration.TweenTime, callback);
                ClearDragState();
            }
            else
            {
                callback();
            }
        }

        public override void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // Persisted items refuse the drag. They play the cannot-drag animation and return
            // before any drag state is set up.
            if  (((SortingDraggable)dragItem).IsPersist)
            {
                ((SortingDraggable)dragItem).UnableToDragAnimation();
                return;
            }
            
            _activeDragItem = dragItem;
            ((SortingDraggable)_activeDragItem).DragAnimation(true);
            // The enabler kind follows the item's collider type; anything other than 3D or 2D is
            // treated as a UI graphic.
            switch (dragItem.DragDropColliderType)
            {
                case DragDropColliderType.Collider_3D: 
                    _dragItemColliderEnabler = new DragItemColliderEnabler3D(dragItem.Transform.gameObject);
                    break;
                case DragDropColliderType.Collider_2D:
                    _dragItemColliderEnabler = new DragItemColliderEnabler2D(dragItem.Transform.gameObject);
                    break;
                default:
                    _dragItemColliderEnabler = new DragItemColliderEnablerUiGraphic(dragItem.Transform.gameObject);
                    break;
            }
            
            SortingDropzone origDropzone = ((SortingDraggable)dragItem).CurrentSortingDropzone;
            // Remembering the origin zone lets a drop outside any valid zone put the item back
            // there. Items that were not in a zone have no origin and are tweened home instead.
            if (origDropzone != null)
            {
                _origDropzone = origDropzone;
                origDropzone.RemoveDraggable((SortingDraggable)dragItem);
                _onInputChanged?.Invoke(dragItem, origDropzone);
            }
            
            dragItem.ParentTo(_dragParentTransform);
            dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DragScale);
            
            // Organize runs after the item has been removed and reparented to the drag parent, so
            // the zone lays out only its remaining items.
            if (origDropzone != null) origDropzone.Organize();
            
            if (((SortingDraggable)dragItem).Type == SortingDraggableType.Blurt)
                ((SortingDraggable)dragItem).PlayLabelSound();
            
            // The item's depth from the pressing camera is kept, so every drag frame projects the
            // pointer onto the same depth.
            _dragItemDepth = CalculateDragItemDepthFromCamera(dragItem, pointerEventData.position,
                                                              pointerEventData.pressEventCamera);
            _startDragPos = ConvertScreenPointerPositionToWorldPosition(pointerEventData.position,
                                                                        pointerEventData.pressEventCamera,
                                                                        _dragItemDepth);
            
            // With this flag set, the gap between the item and the press point is kept, so the
            // item does not jump under the pointer; otherwise the item's own DragOffset is used.
            if (_schemaConfiguration.DragItemsFromInitialPointerPosition)
            {
                _dragOffset = CalculateCurrentDragOffset(dragItem, pointerEventData.position,
                                                         pointerEventData.pressEventCamera,
                                                         _dragItemDepth);
            }
            else
                _dragOffset = dragItem.DragOffset;
            
            // Colliders stay off for the whole drag, so the dragged item does not catch the
            // pointer raycasts that let dropzones report enter and exit.
            _dragItemColliderEnabler.EnableColliders(false);
            // Started without awaiting; it runs alongside the drag until the active item is
            // cleared.
            CheckForButtonUp();
            // Moving once here puts the item at pointer plus offset on the first frame.
            OnDragItemDrag(dragItem,pointerEventData);
        }
        
        /// <summary>
        /// Polls every 100 ms while a drag is active. After one poll sees the left button released,
        /// the next poll that still finds a drag active cancels it.
        /// </summary>
        private async UniTask CheckForButtonUp()
        {
            bool buttonUpDetected = false;
            while (_activeDragItem != null)
            {
                if (buttonUpDetected && _activeDragItem != null)
                {
                    CancelActiveDrags(null);
                }
                if (Input.GetMouseButtonUp(0)) buttonUpDetected = true;
                await UniTask.Delay(100);
            }
        }

        public override void OnDragItemDrag(IDragItem dragItem, PointerEventData pointerEventData)
        {
            if (_activeDragItem != null)
            {
                Vector3 draggedWorldPosition = ConvertScreenPointerPositionToWorldPosition(pointerEventData.position,
                                                                                           pointerEventData.pressEventCamera,
                                                                                           _dragItemDepth);
                // Uses the depth and offset fixed at drag begin.
                dragItem.MoveTo(draggedWorldPosition + _dragOffset);
            }
        }
        
        public override void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // Without an active drag, for example after a persisted item refused it, a release
            // does nothing.
            if (_activeDragItem != null)
            {
                ((SortingDraggable)_activeDragItem).DragAnimation(false);
                // A release goes, in this order, to the hovered zone if it accepts the drop,
                // otherwise to the origin zone, otherwise back to the item's origin.
                if (CheckDragInstanceOnRelease(dragItem, pointerEventData))
                {
                    SortingDraggable draggable = (SortingDraggable)_activeDragItem;
                    ((SortingDropzone)_hoverDropzone).AddDraggable(draggable);
                    _onInputChanged?.Invoke(_activeDragItem, _hoverDropzone);
                }
                else if (_origDropzone != null)
                {
                    _origDropzone.AddDraggable((SortingDraggable)_activeDragItem);
                    _onInputChanged?.Invoke(_activeDragItem, _origDropzone);
                }
                else
                {
                    ReturnDragItemToOrigin(dragItem, _schemaConfiguration.TweenTime);
                }
                _dragItemColliderEnabler.EnableColliders(true);
                // Nulling the active item here also ends the button-up polling loop.
                ClearDragState();
                dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DefaultScale);
            }
        }
        
        public override void OnDragItemPointerEnter(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // Hover effects apply only to items not being dragged; on enter, items already in a
            // zone or persisted get none.
            if (_activeDragItem != dragItem)
            {
                if (((SortingDraggable)dragItem).CurrentSortingDropzone == null && 
                    !((SortingDraggable)dragItem).IsPersist)
                {
                    ((SortingDraggable)dragItem).HoverAnimation(true);
                    dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.HoverScale);
                }
            }
        }
        
        public override void OnDragItemPointerExit(IDragItem dragItem, PointerEventData pointerEventData)
        {
            if (_activeDragItem != dragItem)
            {
                // Exit resets any non-persisted item, including ones sitting in a zone.
                if (!((SortingDraggable)dragItem).IsPersist)
                {
                    ((SortingDraggable)dragItem).HoverAnimation(false);
                    dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DefaultScale);
                }
            }
        }
        
        public override void OnDropZonePointerEnter(IDropZone dropZone, PointerEventData pointerEventData)
        {
            if (_activeDragItem != null)
            {
                // The hover target is recorded only while a drag is active.
                _hoverDropzone = dropZone;
            }
        }
        
        public override void OnDropZonePointerExit(IDropZone dropZone, PointerEventData pointerEventData)
        {
            // Exit clears the target only when it is the zone being left, so entering B and then
            // leaving A keeps B as the target.
            if (_hoverDropzone == dropZone)
            {
                _hoverDropzone = null;
            }
        }

        /// <summary>
        /// The drop is accepted only when this is the active item, a zone is hovered, the start
        /// position is set and differs from the release position, and the zone is not full.
        /// </summary>
        private bool CheckDragInstanceOnRelease(IDragItem dragItem, PointerEventData pointerEventData)
        {
            if (_activeDragItem == dragItem)
            {
                if (_hoverDropzone != null)
                {
                    if (_startDragPos != default(Vector2) && _startDragPos != pointerEventData.position)
                    {
                        return !_hoverDropzone.IsFull;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resets every per-drag field, including the collider enabler, so colliders must be
        /// re-enabled before this runs.
        /// </summary>
        private void ClearDragState()
        {
            _activeDragItem = null;
            _hoverDropzone = null;
            _origDropzone = null;
            _startDragPos = default;
            _dragOffset = default;
            _dragItemColliderEnabler = null;
        }
        
        #endregion

        #region Fields

        private IDragItemColliderEnabler _dragItemColliderEnabler;
        /// <summary>
        /// Only one item is tracked at a time; non-null means a drag is in progress.
        /// </summary>
        private IDragItem _activeDragItem;
        private float _dragItemDepth;
        private Vector3 _dragOffset;
        private Vector2 _startDragPos;
        private IDropZone _hoverDropzone;
        /// <summary>
        /// Set only when the drag began from a zone; null otherwise.
        /// </summary>
        private SortingDropzone _origDropzone;

        #endregion
    }
}
