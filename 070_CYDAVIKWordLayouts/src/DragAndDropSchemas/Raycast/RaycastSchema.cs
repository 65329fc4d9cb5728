/*
 * Runs pointer-driven drag and drop for tiles, tracking each active drag as a RaycastInstance
 * keyed by pointer id. A drag begin takes the item out of its current zone, scales it up and
 * creates the instance. Drag events move the item to the pointer's world position at its grab
 * depth. Drop-zone enter and exit events set which zone the instance hovers, but only for zones in
 * the item's drop set. On release the item tweens into the hovered zone, sending any displaced
 * tile home, or goes home itself; ClearDropZones and CancelActiveDrags send tiles home in bulk.
 * Initialize must run first, as it creates the instance dictionary.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.WordLayouts.TileComponents.DropZones;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.WordLayouts.DragAndDropSchemas.Raycast
{
    public class RaycastSchema : DragAndDropSchemaBase
    {
        /// <summary>
        /// Added to every dragged world position on top of the per-item offset. Example: pointer at
        /// (10,5,100) with an item offset of (1,2,0) gives a tween target of (11,7,60).
        /// </summary>
        private static readonly Vector3 DragOffset = new Vector3(0, 0, -40);

        private Dictionary<int, RaycastInstance> _raycastDragInstances;

        private RaycastConfiguration _schemaConfiguration;

        private const string WarningMismatchingSchemaConfigData =
            "Mismatching <color=lime>SchemaConfigData</color> passed to Initialize for <color=lime>DragAndDropRaycastSchema</color> It should be of type <color=lime>DragAndDropRaycastSchemaData</color>";

        /// <summary>
        /// A null config falls back to defaults silently. A config of another SchemaConfigData type
        /// also falls back to defaults, but logs a warning.
        /// </summary>
        public override void Initialize(Transform dragParentTransform, SchemaConfigData schemaConfigData)
        {
            base.Initialize(dragParentTransform, schemaConfigData);

            if (schemaConfigData == null)
            {
                this._schemaConfiguration = new RaycastConfiguration();
            }
            else
            {
                this._schemaConfiguration = schemaConfigData as RaycastConfiguration;
                if (this._schemaConfiguration == null)
                {
                    this._schemaConfiguration = new RaycastConfiguration();
                    Debug.LogWarning(WarningMismatchingSchemaConfigData);
                }
            }

            this._raycastDragInstances = new Dictionary<int, RaycastInstance>();
        }

        public override void ClearDropZones(IDropZone[] dropZones, Action onComplete)
        {
            //first get the number of dragItems so we can tell when we're completed
            var count = 0;
            var numberComplete = 0;
            var items = new List<IDragItem>();
            // Zones whose GetDragItems returns null add nothing to the count or the list.
            for (int i = 0; i < dropZones.Length; i++)
            {
                var dragItems = dropZones[i].GetDragItems();
                if (dragItems != null)
                {
                    count += dragItems.Length;
                    items.AddRange(dragItems);
                }
            }
            // Each return tween calls this once. onComplete fires when the count is reached; for
            // example, with 3 tiles it fires on the third callback.
            var completeCallback = new Action(() =>
            {
                numberComplete++;
                if (numberComplete >= count)
                {
                    //complete callback here
                    onComplete?.Invoke();
                }
            });
            // When no zone holds a tile the loop below never runs, so onComplete is invoked here.
            if (count == 0)
            {
                onComplete?.Invoke();
            }
            for (int i = 0; i < items.Count; i++)
            {
                var dragItem = items[i];
                // The item leaves its zone before it is tweened home, so the zone no longer lists
                // it while the tween runs.
                dragItem.CurrentDropZone.RemoveDragItem(dragItem);
                ReturnDragItemToOrigin(dragItem, _schemaConfiguration.TweenTime, completeCallback);
            }
        }

        /// <summary>
        /// Like ClearDropZones, onComplete is invoked from tween callbacks, or at once when no
        /// drag is active.
        /// </summary>
        public override void CancelActiveDrags(Action onComplete)
        {
            var numberComplete = 0;
            // The count is read before the dictionary is cleared below, so tween callbacks that
            // arrive after Clear still compare against the original number.
            var count = _raycastDragInstances.Count;

            var completeCallback = new Action(() =>
            {
                numberComplete++;
                if (numberComplete >= count)
                {
                    //complete callback here
                    onComplete?.Invoke();
                }
            });

            foreach (var raycastDragInstance in _raycastDragInstances.Values)
            {
                var dragItem = raycastDragInstance.ActiveDragItem;
                // Each item gets the same teardown as a release: scale reset, return home,
                // colliders back on, then Dispose. Colliders must come before Dispose, because
                // Dispose drops the collider enabler.
                dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DefaultScale);
                ReturnDragItemToOrigin(dragItem, _schemaConfiguration.TweenTime, completeCallback);
                raycastDragInstance.EnableColliders(true);
                raycastDragInstance.Dispose();
            }

            // Each instance has its colliders restored and is disposed above before clearing.
            _raycastDragInstances.Clear();

            if (count == 0)
            {
                onComplete?.Invoke();
            }
        }

        public override void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // When the tile starts inside a zone, it is removed from that zone and input listeners
            // are told which zone it left.
            var indexDropZone = dragItem.CurrentDropZone;
            if (indexDropZone != null)
            {
                indexDropZone.RemoveDragItem(dragItem);
                _onInputChanged?.Invoke(dragItem, indexDropZone);
            }

            dragItem.ParentTo(_dragParentTransform);
            dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DragScale);

            var distanceFromCamera = CalculateDragItemDepthFromCamera(dragItem, pointerEventData.position, pointerEventData.pressEventCamera);
            var worldPos = ConvertScreenPointerPositionToWorldPosition(pointerEventData.position, pointerEventData.pressEventCamera, distanceFromCamera);

            // With DragItemsFromInitialPointerPosition the item keeps the gap between the pointer
            // and the item at grab time. Otherwise it uses the item's own DragOffset.
            var dragOffset = _schemaConfiguration.DragItemsFromInitialPointerPosition
                ? CalculateCurrentDragOffset(dragItem, pointerEventData.position, pointerEventData.pressEventCamera, distanceFromCamera)
                : dragItem.DragOffset;

            var raycastInstance = AddRaycastDragInstance(dragItem, dragOffset, worldPos, pointerEventData, distanceFromCamera);
            // Colliders stay off for the whole drag. They come back on in OnDragItemDragEnd or
            // CancelActiveDrags.
            raycastInstance.EnableColliders(false);
            // Positions the item at once rather than waiting for the next drag event.
            OnDragItemDrag(dragItem, pointerEventData);
        }

        public override void OnDragItemDrag(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // Drag events from a pointer with no instance are ignored.
            var dragInstance = GetRaycastDragInstance(pointerEventData);
            if (dragInstance != null)
            {
                var worldPos = ConvertScreenPointerPositionToWorldPosition(pointerEventData.position, pointerEventData.pressEventCamera, dragInstance.DragItemDepth);
                worldPos += DragOffset;
                dragItem.MoveTo(dragInstance.CalculateCurrentDragItemPosition(worldPos));
            }
        }

        public override void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            var dragInstance = GetRaycastDragInstance(pointerEventData);
            if (dragInstance == null)
            {
                return;
            }

            if (dragInstance.CheckDragInstanceOnRelease(dragItem, pointerEventData, _schemaConfiguration.CanReplaceDropItems))
            {
                // The item and zone are copied into locals because ClearRaycastDragInstance below
                // disposes the instance, which nulls HoveredDropZone before the tween callback
                // runs.
                var tweenedDragItem = dragInstance.ActiveDragItem;
                var tweenedDropZone = dragInstance.HoveredDropZone;
                // If the zone already held a tile, AddDragItem returns that tile, and it is sent
                // back to its origin below.
                var replacedDragItem = tweenedDropZone.AddDragItem(dragItem);

                //we may have dropped this on top of another drag item dropped in the same set
                dragItem.TweenTo(_schemaConfiguration.TweenTime, tweenedDropZone.GetDropTransform(dragItem), () =>
                {
                    // Parenting to the zone happens only once the tween completes.
                    ParentDragItemToDropZone(tweenedDragItem, tweenedDropZone);
                    ((TileDropzone)tweenedDropZone).OnDragItemTweenComplete();
                });

                //reset the dragItem
                if (replacedDragItem != null)
                {
                    ReturnDragItemToOrigin(replacedDragItem, _schemaConfiguration.TweenTime);
                }
            }
            else
            {
                ReturnDragItemToOrigin(dragItem, _schemaConfiguration.TweenTime);
            }

            // Colliders are re-enabled before the instance is cleared, because Dispose removes the
            // collider enabler.
            dragInstance.EnableColliders(true);
            ClearRaycastDragInstance(pointerEventData);

            dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DefaultScale);
        }

        public override void OnDragItemPointerEnter(IDragItem dragItem, PointerEventData pointerEventData)
        {
            //if this item is not dragging, and is not currentlyParented to a drop zone
            if (!IsRaycastCurrentlyDragging(pointerEventData) && dragItem.CurrentDropZone == null)
            {
                dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.HoverScale);
            }
        }

        public override void OnDragItemPointerExit(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // Unlike enter, exit resets the scale even for tiles that sit in a zone.
            if (!IsRaycastCurrentlyDragging(pointerEventData))
            {
                dragItem.TweenScale(_schemaConfiguration.TweenTime, _schemaConfiguration.DefaultScale);
            }
        }

        public override void OnDropZonePointerEnter(IDropZone dropZone, PointerEventData pointerEventData)
        {
            var dragInstance = GetRaycastDragInstance(pointerEventData);
            if (dragInstance != null)
            {
                // If we are currently hovering over a droppable position within the same set as our currenly dragging drag item
                if (dropZone.DropSetId == dragInstance.ActiveDragItem.DropSetId)
                {
                    dragInstance.OnDropZoneHoverStateChanged(dropZone);
                }
            }
        }

        public override void OnDropZonePointerExit(IDropZone dropZone, PointerEventData pointerEventData)
        {
            var dragInstance = GetRaycastDragInstance(pointerEventData);
            if (dragInstance != null)
            {
                // If we are no longer hovering over a droppable position within the same set as our current drag item
                if (dragInstance.HoveredDropZone == dropZone)
                {
                    dragInstance.OnDropZoneHoverStateChanged(null);
                }
            }
        }

        #region Drag Instance

        private RaycastInstance AddRaycastDragInstance(IDragItem dragItem, Vector3 dragOffset, Vector3 startingTargetPosition, PointerEventData pointerEventData, float dragItemDepth)
        {
            // A pointer id that is still tracked has its old instance disposed first, so Add below
            // never meets a duplicate key.
            if (_raycastDragInstances.ContainsKey(pointerEventData.pointerId))
            {
                ClearRaycastDragInstance(pointerEventData);
            }

            var newDragInstance = new RaycastInstance(
                pointerEventData.pointerId,
                dragItem,
                dragOffset,
                startingTargetPosition,
                pointerEventData.position,
                dragItemDepth,
                _schemaConfiguration.LerpToDragOffset ? _schemaConfiguration.TweenTime : 0
            );
            _raycastDragInstances.Add(pointerEventData.pointerId, newDragInstance);
            return newDragInstance;
        }

        private void ClearRaycastDragInstance(PointerEventData pointerEventData)
        {
            if (_raycastDragInstances.ContainsKey(pointerEventData.pointerId))
            {
                _raycastDragInstances[pointerEventData.pointerId].Dispose();
                _raycastDragInstances.Remove(pointerEventData.pointerId);
            }
        }

        private bool IsRaycastCurrentlyDragging(PointerEventData pointerEventData)
        {
            return _raycastDragInstances.ContainsKey(pointerEventData.pointerId);
        }

        /// <summary>
        /// Returns null when the pointer has no active drag; callers check for that.
        /// </summary>
        private RaycastInstance GetRaycastDragInstance(PointerEventData pointerEventData)
        {
            RaycastInstance dragInstance = null;
            if (_raycastDragInstances.ContainsKey(pointerEventData.pointerId))
            {
                dragInstance = _raycastDragInstances[pointerEventData.pointerId];
            }

            return dragInstance;
        }

        #endregion
    }
}
