/*
 * Callback shape for drag item pointer events: the item plus the event.
 */
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragItem
{
    public delegate void DragItemListener(IDragItem dragItem, PointerEventData pointerEventData);
}
