/*
 * A Unity component that receives the EventSystem's pointer and drag callbacks on its GameObject.
 * It re-raises each one as a single DraggableEvent tagged with the matching event type. It also
 * announces its own destruction through Destroyed. Both events start with an empty handler, so
 * they can be raised without a null check.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    public class DraggableMono : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler,
        IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// One args object is reused for every event. A handler that keeps a reference will see its
        /// fields overwritten by the next callback.
        /// </summary>
        private DraggableEventArgs _draggableEventArgsFlyweight;

        public event DraggableEventHandler DraggableEvent = (a, b) => { };
        public event System.EventHandler Destroyed = (a, b) => { };

        public void OnPointerDown(PointerEventData eventData)
        {
            RaiseDraggableEvent(DraggableEventArgs.EventType.Down, eventData);
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            RaiseDraggableEvent(DraggableEventArgs.EventType.Up, eventData);
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            RaiseDraggableEvent(DraggableEventArgs.EventType.Enter, eventData);
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            RaiseDraggableEvent(DraggableEventArgs.EventType.Exit, eventData);
        }
        public void OnBeginDrag(PointerEventData eventData)
        {
            RaiseDraggableEvent(DraggableEventArgs.EventType.Begin, eventData);
        }
        public void OnDrag(PointerEventData eventData)
        {
            RaiseDraggableEvent(DraggableEventArgs.EventType.Drag, eventData);
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            RaiseDraggableEvent(DraggableEventArgs.EventType.End, eventData);
        }
        private DraggableEventArgs BuildArgs(DraggableEventArgs.EventType eventType, PointerEventData eventData)
        {
            // The args object is created on the first event, then overwritten in place on each
            // later one.
            _draggableEventArgsFlyweight = _draggableEventArgsFlyweight ?? new DraggableEventArgs();
            
            _draggableEventArgsFlyweight.DragType = eventType;
            _draggableEventArgsFlyweight.DragDelta = eventData.delta;
            _draggableEventArgsFlyweight.DragPosition = eventData.position;
            _draggableEventArgsFlyweight.PointerEventData = eventData;
            
            return _draggableEventArgsFlyweight;
        }
        private void RaiseDraggableEvent(DraggableEventArgs.EventType eventType, PointerEventData eventData)
        {
            DraggableEvent(this, BuildArgs(eventType, eventData));
        }
        /// <summary>
        /// Unity calls this when the component or its GameObject is destroyed, which lets listeners
        /// drop their references.
        /// </summary>
        private void OnDestroy()
        {
            Destroyed(this, System.EventArgs.Empty);
        }
    }
}
