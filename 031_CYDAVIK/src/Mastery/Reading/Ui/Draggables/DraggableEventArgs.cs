/*
 * Carries one pointer event from a draggable: what kind it was, how far the pointer moved since
 * the last event, its screen position, and Unity's raw PointerEventData.
 */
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
            // Other names the games use for the same events.
            BeginDrag = Begin, DragBegin = Begin, DragBeginInBounds = Begin, OnDragBegin = Begin, dragBegin = Begin, Start = Begin,
            /// <summary>
            /// Each alias has the same value as its base member, so code that switches on the base
            /// members also catches the aliases. Exit has no alias.
            /// </summary>
            PointerDown = Down, dragDown = Down, OnPress = Down, ClickStart = Down, LongPressed = Down,
            DragContinue = Drag, DragUpdate = Drag, Dragging = Drag, OnDrag = Drag, freeDrag = Drag, Move = Drag,
            DragEnd = End, DragEndInBounds = End, EndDrag = End, OnDragEnd = End, dragEnd = End, Drop = End, OnDragCanceled = End,
            PointerUp = Up, dragUp = Up, TAPPED = Up, Tap = Up, Tapped = Up, OnClick = Up, LeftClick = Up,
            ClickEnter = Enter,
        }
        public EventType DragType { get; set; }
        /// <summary>
        /// This is copied from PointerEventData.delta, the pointer's movement since the previous
        /// event.
        /// </summary>
        public Vector2 DragDelta { get; set; }
        public Vector2 DragPosition { get; set; }
        public PointerEventData PointerEventData { get; set; }
    }
}
