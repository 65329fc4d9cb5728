/*
 * Moves items under pointer drag by converting screen points to world points at a depth fixed per
 * drag. It keeps one drag state per pointer id, so several touches can drag at once. A drag begin
 * takes the item out of its zone, creates a RaycastDragInstance that disables the item's raycast
 * targets, and moves the item straight away. Drag events reposition it, and drop zone enter and
 * exit events record the hovered zone. Drag end either places the item in that zone or sends it
 * back to origin. Initialize must run first, since it creates the configuration and the instance
 * map.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.SchemaUtilities;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema
{
    public class DragAndDropRaycastSchema : DragAndDropSchemaBase
    {
        /// <summary>
        /// Logged, with console rich-text colouring, when Initialize receives a config object that
        /// is not a RaycastSchemaConfiguration.
        /// </summary>
        private const string WarningMismatchingSchemaConfigData = "Mismatching <color=lime>SchemaConfigData</color> passed to Initialize for <color=lime>DragAndDropRaycastSchema</color>" +
                                                                    " It should be of type <color=lime>DragAndDropRaycastSchemaData</color>";
        
        /// <summary>
        /// Active drags keyed by PointerEventData.pointerId. An entry exists from drag begin until
        /// drag end, until cancel, or until a new begin on the same pointer.
        /// </summary>
        private Dictionary<int, RaycastDragInstance> _raycastDragInstances;

        /// <summary>
        /// Never null after Initialize; all tween times, scales, axis constraints and the replace
        /// rule are read from it.
        /// </summary>
        private RaycastSchemaConfiguration _schemaConfiguration;

        public override void Initialize(Transform dragParentTransform,
            SchemaConfigData schemaConfigData = null)
        {
            base.Initialize(dragParentTransform, schemaConfigData);
            
            // A missing or wrong-typed config falls back to the defaults, so later reads of the
            // configuration never hit null.
            if (schemaConfigData == null)
            {
                _schemaConfiguration = new RaycastSchemaConfiguration();
            }
            else
            {
                _schemaConfiguration = schemaConfigData as RaycastSchemaConfiguration;
                if (_schemaConfiguration == null)
                {
                    _schemaConfiguration = new RaycastSchemaConfiguration();
                    Debug.LogWarning(WarningMismatchingSchemaConfigData);
                }
            }

            _raycastDragInstances = new Dictionary<int, RaycastDragInstance>();
        }

        public override void ClearDropZones(IDropZone[] dropZones, Action onComplete)
        {
            // Items from every zone are gathered first, so the completion count is known before
            // any return tween starts; zones that report null are skipped.
            var allDragItemCount = 0;
            var allDragItemLeft = 0;
            var allDragItems = new List<IDragItem>();
            for (int i = 0; i < dropZones.Length; i++)
            {
                var dropZone = dropZones[i];
                var dragItems = dropZone.GetDragItems();
                if (dragItems != null)
                {
                    allDragItemCount += dragItems.Length;
                    allDragItems.AddRange(dragItems);
                }
            }
            
            // Counts finished returns. With zones holding 2 and 1 items the count is 3, and
            // onComplete fires when the third return callback arrives.
            void SingleDragItemDone()
            {
                allDragItemLeft++;
                if (allDragItemLeft >= allDragItemCount)
                {
                    onComplete?.Invoke();
                }
            }

            // With nothing to return, no return callback would ever run, so completion is reported
            // straight away.
            if (allDragItemCount == 0)
            {
                onComplete?.Invoke();
            }

            for (int i = 0; i < allDragItems.Count; i++)
            {
                var dragItem = allDragItems[i];
                // Each item is detached from its zone before its return tween starts.
                dragItem.CurrentDropZone.RemoveDragItem(dragItem);

                ReturnDragItemToOrigin(dragItem, _schemaConfiguration.TweenTime, SingleDragItemDone);
            }
        }

        public override void CancelActiveDrags(Action onComplete)
        {
            // Same counting pattern as ClearDropZones, sized by the number of active drags at the
            // time of the call.
            var allDragItemLeft = 0;
            var allDragItemCount = _raycastDragInstances.Count;

            void SingleDragItemNoDone()
            {
                allDragItemLeft++;
                if (allDragItemLeft >= allDragItemCount)
                {
                    onComplete?.Invoke();
                }
            }

            if (allDragItemCount == 0)
            {
                onComplete?.Invoke();
            }

            foreach (var raycastDragInstance in _raycastDragInstances.Values)
            {
                // Every active item shrinks back to default scale and returns to origin. Colliders
                // disabled at drag begin are restored here, because a later drag end for this
                // pointer finds no instance and does nothing.
                var dragItem = raycastDragInstance.ActiveDragItem;
                dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DefaultScale);

                ReturnDragItemToOrigin(dragItem, _schemaConfiguration.TweenTime, SingleDragItemNoDone);                
                raycastDragInstance.EnableColliders(true);
                raycastDragInstance.Dispose();
            }
            // Each instance restores its colliders and is disposed before the dictionary is
            // cleared.
            _raycastDragInstances.Clear();
        }

        /// <summary>
        /// Sets up a drag in a fixed order: zone removal and notification, reparenting and
        /// scale-up, depth and start position, offset, and then the instance. Creating the instance
        /// also disables the item's raycast targets, so raycasts under the pointer reach drop zones
        /// instead of the item itself. The offset is either measured from where the item was
        /// grabbed or taken from the item's own DragOffset, per
        /// DragItemsFromInitialPointerPosition.
        /// </summary>
        public override void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // Leaving a zone counts as an input change, so subscribers hear about the item and the
            // zone it was taken from; items not in a zone skip this.
            var dropZone = dragItem.CurrentDropZone;
            if (dropZone != null)
            {
                dropZone.RemoveDragItem(dragItem);
                
                _onInputChanged?.Invoke(dragItem, dropZone);
            }
            
            dragItem.ParentTo(_dragParentTransform);
            
            dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DragScale);

            //This should be set up per drag
            var dragItemDepth = CalculateDragItemDepthFromCamera(dragItem, pointerEventData.position, pointerEventData.pressEventCamera);
            
            //This is ok to set up on drag
            var dragItemNewPosition = ConvertScreenPointerPositionToWorldPosition(pointerEventData.position, pointerEventData.pressEventCamera, dragItemDepth);
            // The start target is the pointer's world point at the item's depth, with constrained
            // axes pinned to the item's current position.
            var dragItemOldPosition = dragItem.Transform.position;
            // A constrained axis keeps the item's current coordinate. With ConstrainedAxes = X |
            // Z, only y follows the pointer.
            ConstrainAxisIfNecessary(Axis.X, ref dragItemNewPosition.x, dragItemOldPosition.x);
            ConstrainAxisIfNecessary(Axis.Y, ref dragItemNewPosition.y, dragItemOldPosition.y);
            ConstrainAxisIfNecessary(Axis.Z, ref dragItemNewPosition.z, dragItemOldPosition.z);
                
            //This is ok to set up on drag
            var dragOffset = _schemaConfiguration.DragItemsFromInitialPointerPosition ? CalculateCurrentDragOffset(dragItem, pointerEventData.position, pointerEventData.pressEventCamera, dragItemDepth) : dragItem.DragOffset;
        
            //This in general should be set up once per drag
            AddRaycastDragInstance(dragItem, dragOffset, dragItemNewPosition, pointerEventData, dragItemDepth).EnableColliders(false);
            
            //We want to make sure we are dragging this frame, so we do a manual call here 
            OnDragItemDrag(dragItem, pointerEventData);
        }

        /// <summary>
        /// Runs on each pointer move for the pointer that started a drag; any other pointer finds
        /// no instance and does nothing.
        /// </summary>
        public override void OnDragItemDrag(IDragItem dragItem, PointerEventData pointerEventData)
        {
            var raycastDragInstance = GetRaycastDragInstance(pointerEventData);
            if(raycastDragInstance != null)
            {
                var pixelRect = pointerEventData.pressEventCamera.pixelRect;
                
                // The clamp keeps the point inside the camera's pixel rect. With a rect of
                // (0,0)-(1920,1080), a pointer at (-50, 2000) becomes (0, 1080).
                var raycastPostionClamped = Vector2.Min(Vector2.Max(pixelRect.min, pointerEventData.position), pixelRect.max);

                // Only the editor uses the clamped point; builds use the raw pointer position.
                var raycastPositionToUse = Application.isEditor ? raycastPostionClamped : pointerEventData.position;
                
                // Every frame of the drag uses the depth measured at drag begin.
                var dragItemNewPosition = ConvertScreenPointerPositionToWorldPosition(raycastPositionToUse, pointerEventData.pressEventCamera, raycastDragInstance.DragItemDepth);
                
                var dragItemOldPosition = dragItem.Transform.position;
                ConstrainAxisIfNecessary(Axis.X, ref dragItemNewPosition.x, dragItemOldPosition.x);
                ConstrainAxisIfNecessary(Axis.Y, ref dragItemNewPosition.y, dragItemOldPosition.y);
                ConstrainAxisIfNecessary(Axis.Z, ref dragItemNewPosition.z, dragItemOldPosition.z);

                // The instance adds the drag offset and, while its begin tween runs, blends from
                // the item's start position toward that target.
                dragItem.MoveTo(raycastDragInstance.CalculateCurrentDragItemPosition(dragItemNewPosition));
            }
        }

        /// <summary>
        /// Unknown pointers are ignored. Whatever the outcome of the drop, colliders are re-enabled
        /// and the instance is disposed, then the item scales back to default.
        /// </summary>
        public override void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            var raycastDragInstance = GetRaycastDragInstance(pointerEventData);
            if (raycastDragInstance != null)
            {
                //Check end drag conditions
                if (raycastDragInstance.CheckDragInstanceOnRelease(dragItem, pointerEventData, _schemaConfiguration.CanReplaceDropItems))
                {
                    //Store references in case of replacing
                    var dragItemReference = raycastDragInstance.ActiveDragItem;
                    // Copies are needed because ClearRaycastDragInstance below disposes the
                    // instance. That nulls ActiveDragItem and HoveredDropZone before the tween
                    // callback runs.
                    var dropZoneReference = raycastDragInstance.HoveredDropZone;

                    //Add this drag item to the drop zone, and get any item we would be replacing as an argument for later
                    var replacedDragItem = dropZoneReference.AddDragItem(dragItem);

                    // Reparenting into the zone waits until the item reaches the zone's drop
                    // transform.
                    dragItem.TweenTo(_schemaConfiguration.TweenTime, dropZoneReference.GetDropTransform(dragItem), () =>
                    {
                        ParentDragItemToDropZone(dragItemReference, dropZoneReference);
                    });
                    
                    //If we are replacing a drag item, return it to the origin.
                    if (replacedDragItem != null)
                    {
                        // The displaced item goes back with no completion callback.
                        ReturnDragItemToOrigin(replacedDragItem, _schemaConfiguration.TweenTime);
                    }
                }
                else
                {
                    // The item goes back here when released over no zone, released without the
                    // pointer moving, or released onto a full zone while replacement is off.
                    ReturnDragItemToOrigin(dragItem, _schemaConfiguration.TweenTime);
                }

                raycastDragInstance.EnableColliders(true);
                ClearRaycastDragInstance(pointerEventData);
                dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DefaultScale);
            }
        }

        public override void OnDragItemPointerEnter(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // Hover growth applies only to pointers that are not dragging, over items not already
            // placed in a zone.
            if (!IsRaycastCurrentlyDragging(pointerEventData) && dragItem.CurrentDropZone == null)
            {
                dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.HoverScale);
            }
        }

        public override void OnDragItemPointerExit(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // Exit resets the scale even for placed items, but never mid-drag, where it would undo
            // the drag scale.
            if (!IsRaycastCurrentlyDragging(pointerEventData))
            {
                dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DefaultScale);
            }
        }

        public override void OnDropZonePointerEnter(IDropZone dropZone, PointerEventData pointerEventData)
        {
            var raycastDragInstance = GetRaycastDragInstance(pointerEventData);
            // Only zones whose DropSetId matches the dragged item become the hovered zone; others
            // are ignored for this drag.
            if (raycastDragInstance != null 
                && dropZone.DropSetId == raycastDragInstance.ActiveDragItem.DropSetId)
            {
                raycastDragInstance.OnDropZoneHoverStateChanged(dropZone);
            }
        }

        public override void OnDropZonePointerExit(IDropZone dropZone, PointerEventData pointerEventData)
        {
            var raycastDragInstance = GetRaycastDragInstance(pointerEventData);
            // Clears the hover only if this zone is the hovered one. So entering zone B before
            // leaving zone A keeps B as the hovered zone.
            if (raycastDragInstance != null
                && raycastDragInstance.HoveredDropZone == dropZone)
            {
                raycastDragInstance.OnDropZoneHoverStateChanged(null);
            }
        }

        private RaycastDragInstance AddRaycastDragInstance(IDragItem dragItem, Vector3 dragOffset, Vector3 startingTargetPosition, PointerEventData pointerEventData, float dragItemDepth)
        {
            // A second begin on the same pointer disposes the earlier instance first;
            // Dictionary.Add would throw on the duplicate key.
            if (_raycastDragInstances.ContainsKey(pointerEventData.pointerId))
            {
                ClearRaycastDragInstance(pointerEventData);
            }
            
            // With LerpToDragOffset off the tween time is 0, so the begin tween is complete at
            // once and the item snaps to the pointer target.
            var raycastDragInstance = new RaycastDragInstance(pointerEventData.pointerId, dragItem, dragOffset, startingTargetPosition, pointerEventData.position, dragItemDepth, _schemaConfiguration.LerpToDragOffset ? _schemaConfiguration.TweenTime : 0f);
            _raycastDragInstances.Add(pointerEventData.pointerId, raycastDragInstance);

            return raycastDragInstance;
        }

        private void ClearRaycastDragInstance(PointerEventData pointerEventData)
        {
            if (_raycastDragInstances.ContainsKey(pointerEventData.pointerId))
            {
                // Disposing first destroys the instance's tweener component before the entry is
                // dropped.
                _raycastDragInstances[pointerEventData.pointerId].Dispose();
                _raycastDragInstances.Remove(pointerEventData.pointerId);
            }
        }
        
        private bool IsRaycastCurrentlyDragging(PointerEventData pointerEventData)
        {
            return _raycastDragInstances.ContainsKey(pointerEventData.pointerId);
        }

        /// <summary>
        /// Returns null for pointers with no active drag; callers use that to ignore stray events.
        /// </summary>
        private RaycastDragInstance GetRaycastDragInstance(PointerEventData pointerEventData)
        {
            RaycastDragInstance raycastDragInstance = null;
            if (_raycastDragInstances.ContainsKey(pointerEventData.pointerId))
            {
                raycastDragInstance = _raycastDragInstances[pointerEventData.pointerId];
            }

            return raycastDragInstance;
        }
        
        private void ConstrainAxisIfNecessary(Axis axis, ref float valueToConstrain, float constrainedValue)
        {
            // Axis is a flags enum, so X, Y and Z are each tested separately; a pinned axis takes
            // the item's current value.
            if (_schemaConfiguration.ConstrainedAxes.HasFlag(axis))
            {
                valueToConstrain = constrainedValue;
            }
        }
    }
}
