using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    public class DraggableEventArgs : System.EventArgs
    {
        public enum EventType
        {
            Begin,
            Down,
            Drag,
            End,
            Up,
            Enter,
            Exit,
        }
        public EventType DragType { get; set; }
        public Vector2 DragDelta { get; set; }
        public Vector2 DragPosition { get; set; }
        /// <summary>
        /// Shared with the event system; changing pointerDrag or dragging here changes which object
        /// receives later drag events.
        /// </summary>
        public PointerEventData PointerEventData { get; set; }
    }
}
