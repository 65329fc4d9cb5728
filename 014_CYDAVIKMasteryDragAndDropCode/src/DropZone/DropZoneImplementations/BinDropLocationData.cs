/*
 * Pairs a slot's placement transform with the drag item it currently holds, if any.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using UnityEngine;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DropZone.DropZoneImplementations
{
    internal struct BinDropLocationData
    {
        public IDragItem CurrentDragItem;
        public Transform PositionTransform;
    }
}
