/*
 * Turns Unity's pointer down, up and click callbacks on this GameObject into one ClickableEvent
 * tagged with the event kind. It raises Destroyed when the component is destroyed. ClickableView
 * subscribes to both, and Destroyed lets it drop its references.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.Reading.Ui.Clickables
{
    public class ClickableMono : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public event ClickableEventHandler ClickableEvent;
        public event EventHandler Destroyed;

        /// <summary>
        /// Created lazily on the first event and reused for every later one, so handlers must copy
        /// ClickType or PointerEventData if they need them after returning.
        /// </summary>
        private ClickableEventArgs _clickableEventArgsFlyweight;

        private void Awake()
        {
            // Empty handlers let the raise calls skip null checks, but they also discard any
            // subscriptions added before Awake.
            ClickableEvent = delegate { };
            Destroyed = delegate { };
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            RaiseClickableEvent(ClickableEventArgs.EventType.Click, eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            RaiseClickableEvent(ClickableEventArgs.EventType.Up, eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            RaiseClickableEvent(ClickableEventArgs.EventType.Down, eventData);
        }

        private void RaiseClickableEvent(ClickableEventArgs.EventType eventType, PointerEventData eventData)
        {
            ClickableEvent(this, BuildArgs(eventType, eventData));
        }

        private ClickableEventArgs BuildArgs(ClickableEventArgs.EventType eventType, PointerEventData eventData)
        {
            _clickableEventArgsFlyweight = _clickableEventArgsFlyweight ?? new ClickableEventArgs();
            _clickableEventArgsFlyweight.ClickType = eventType;
            _clickableEventArgsFlyweight.PointerEventData = eventData;
            return _clickableEventArgsFlyweight;
        }

        private void OnDestroy()
        {
            Destroyed(this, EventArgs.Empty);
        }
    }
}
