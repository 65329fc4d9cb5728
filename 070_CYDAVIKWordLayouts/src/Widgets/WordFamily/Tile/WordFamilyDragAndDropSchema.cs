/*
 * Counts pointer drag events on a word-family drag tile and plays its tile animations. Drag begin
 * resets the count, each drag event raises it, and drag end plays the drop animation only if the
 * item really moved. Every item passed in must be a WordFamilyDragTile whose Init has run, or the
 * cast or the TileInfo access fails.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using UnityEngine.EventSystems;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily.Tile
{
    public class WordFamilyDragAndDropSchema : DragAndDropRaycastSchema
    {
        /// <summary>
        /// Capped at 5, so it only tells apart zero, one and two or more drag events.
        /// </summary>
        private int dragCount = 0;
        
        public override void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            dragCount = 0;
            base.OnDragItemDragBegin(dragItem, pointerEventData);
        }

        public override void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            UnityEngine.Debug.Log($"drag count  =  {dragCount}");
            // A single drag event counts as a tap-like jitter, so the drop animation needs at
            // least two drag events.
            if (dragCount > 1)
            {
                ((WordFamilyDragTile)dragItem).TileInfo.PlayDroppedAnimation();
            }
            dragCount = 0;
            base.OnDragItemDragEnd(dragItem, pointerEventData);
        }

        public override void OnDragItemDrag(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // The cap stops the counter from growing without bound; it never passes 5, so the
            // check against 2 below stays true for one event only.
            if(dragCount < 5)
                dragCount++;
            // This is true only on the second drag event, so the dragged animation starts once per
            // drag.
            if (dragCount == 2)
            {
                ((WordFamilyDragTile)dragItem).TileInfo.PlayDraggedAnimation();
            }
            base.OnDragItemDrag(dragItem, pointerEventData);
        }
    }
}
