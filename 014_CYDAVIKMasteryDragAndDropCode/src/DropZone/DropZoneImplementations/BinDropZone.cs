/*
 * Drop zone with several attachment points, each holding at most one item. Adding an item picks
 * the nearest empty point by x/y distance. Once every point is taken, it picks the nearest point
 * overall and hands that point's previous item back to the caller. The point list is built in
 * OnInit from BinDropZoneData, and the other methods search it linearly.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.Exceptions;
using UnityEngine;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DropZone.DropZoneImplementations
{
    public class BinDropZone : DropZoneBase
    {
        private List<BinDropLocationData> _dropLocations;

        private const string BinAttachError = "No Attachment locations are being registered for BinDropZone {0}";

        /// <summary>
        /// The cast is valid only after DropZoneDataCheck in OnInit has confirmed the exact type.
        /// </summary>
        private BinDropZoneData _binDropZoneData => (BinDropZoneData) _dropZoneData;

        /// <summary>
        /// A null AttachmentPoints array throws, while an empty one only logs an error and leaves a
        /// zone with no points.
        /// </summary>
        protected override void OnInit()
        {
            DropZoneDataCheck<BinDropZoneData>();
            
            if (_binDropZoneData.AttachmentPoints != null)
            {
                RegisterAttachPositions(_binDropZoneData.AttachmentPoints);
            }
            else
            {
                throw new BinDropZoneInitException(name);
            }
        }
        
        /// <summary>
        /// Example: point A at (0,0), point B at (4,0), item at (1,0). With A taken and B free, B
        /// is chosen and null is returned; with both taken, A is chosen and its previous item is
        /// returned. The displaced item's CurrentDropZone is left as it was. With no points at all,
        /// CheckIfFull is true, the index is -1 and the list lookup throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override IDragItem AddDragItem(IDragItem dragItem)
        {
            var attachmentIndex = CheckIfFull() ? FindClosestAttachmentPoint(dragItem) : FindClosestEmptyAttachmentPoint(dragItem);

            // Read, changed, then stored back at the same index; for a struct element, changing
            // the local copy alone would not reach the list.
            var attachmentData = _dropLocations[attachmentIndex];
            var oldItem = attachmentData.CurrentDragItem;
            attachmentData.CurrentDragItem = dragItem;
            _dropLocations[attachmentIndex] = attachmentData;

            dragItem.SetCurrentDropZone(this);
            return oldItem;
        }

        /// <summary>
        /// Clears every slot holding this item; if none does, nothing happens and the item's
        /// CurrentDropZone is not touched.
        /// </summary>
        public override void RemoveDragItem(IDragItem dragItem)
        {
            for (var index = 0; index < _dropLocations.Count; index++)
            {
                var location = _dropLocations[index];
                if (location.CurrentDragItem == dragItem)
                {
                    dragItem.SetCurrentDropZone(null);
                    
                    location.CurrentDragItem = null;
                    _dropLocations[index] = location;
                }
            }
        }

        /// <summary>
        /// Returns the transform of the first slot holding the item, or null when the item is not
        /// in this bin.
        /// </summary>
        public override Transform GetDropTransform(IDragItem dragItem)
        {
            foreach (var dropLocationData in _dropLocations)
            {
                if (dropLocationData.CurrentDragItem == dragItem)
                {
                    return dropLocationData.PositionTransform;
                }
            }

            return null;
        }

        /// <summary>
        /// Items come back in attachment-point order, with empty points skipped.
        /// </summary>
        public override IDragItem[] GetDragItems()
        {
            var dragItems = new List<IDragItem>();
            
            foreach (var dropLocationData in _dropLocations)
            {
                if (dropLocationData.CurrentDragItem != null)
                {
                    dragItems.Add(dropLocationData.CurrentDragItem);
                }
            }

            return dragItems.ToArray();
        }

        private void RegisterAttachPositions(Transform[] attachLocations)
        {
            _dropLocations = new List<BinDropLocationData>();

            if (attachLocations.Length != 0)
            {
                foreach (var attachLocation in attachLocations)
                {
                    var locationData = new BinDropLocationData
                    {
                        CurrentDragItem = null,
                        PositionTransform = attachLocation
                    };
                    
                    _dropLocations.Add(locationData);
                }
            }
            else
            {
                Debug.LogErrorFormat(BinAttachError, name);
            }
        }

        /// <summary>
        /// True only when no slot is empty; a bin with no points counts as full.
        /// </summary>
        protected override Boolean CheckIfFull()
        {
            foreach (var attachmentData in _dropLocations)
            {
                if (attachmentData.CurrentDragItem == null)
                {
                    return false;
                }
            }
            
            return true;
        }
        
        /// <summary>
        /// The compared value is the plain x/y distance (magnitude, not squared), with z ignored.
        /// Ties keep the earlier index because the comparison is strict, and -1 is returned when no
        /// slot is empty.
        /// </summary>
        private Int32 FindClosestEmptyAttachmentPoint(IDragItem dragItem)
        {
            Int32 closestAttachmentIndex = -1;
            float closetSqrDistance = 0f;

            int index = 0;
            foreach (var attachmentLocation in _dropLocations)
            {
                if (attachmentLocation.CurrentDragItem == null)
                {
                    if (closestAttachmentIndex == -1)
                    {
                        closestAttachmentIndex = index;
                        closetSqrDistance = ((Vector2) dragItem.Transform.position - (Vector2)attachmentLocation.PositionTransform.position).magnitude;
                    }
                    else
                    {
                        var newSqrDistance =
                            ((Vector2) dragItem.Transform.position - (Vector2)attachmentLocation.PositionTransform.position).magnitude;

                        if (newSqrDistance < closetSqrDistance)
                        {
                            closetSqrDistance = newSqrDistance;
                            closestAttachmentIndex = index;
                        }
                    }
                }
                
                index++;
            }

            return closestAttachmentIndex;
        }

        /// <summary>
        /// Same search as FindClosestEmptyAttachmentPoint but over all slots, occupied or not; it
        /// returns -1 only for an empty list.
        /// </summary>
        private Int32 FindClosestAttachmentPoint(IDragItem dragItem)
        {
            Int32 closestAttachmentIndex = -1;
            float closetSqrDistance = 0f;
            
            int index = 0;
            foreach (var attachmentLocation in _dropLocations)
            {
                if (closestAttachmentIndex == -1)
                {
                    closestAttachmentIndex = index;
                    closetSqrDistance = ((Vector2) dragItem.Transform.position - (Vector2)attachmentLocation.PositionTransform.position).magnitude;
                }
                else
                {
                    var newSqrDistance =
                        ((Vector2) dragItem.Transform.position - (Vector2)attachmentLocation.PositionTransform.position).magnitude;

                    if (newSqrDistance < closetSqrDistance)
                    {
                        closetSqrDistance = newSqrDistance;
                        closestAttachmentIndex = index;
                    }
                }
                
                index++;
            }

            return closestAttachmentIndex;
        }
    }
    
    /// <summary>
    /// Each transform becomes one attachment slot in list order; the array must not be null.
    /// </summary>
    public class BinDropZoneData : DropZoneData
    {
        public Transform[] AttachmentPoints;
    }
}
