/*
 * Forwards Unity's Application.focusChanged bool to this event's subscribers by hooking RaiseEvent
 * in the constructor and unhooking it on Dispose.
 */
using CYDAVIK.EventsFramework;
using Zenject;
using UnityEngine;

namespace CYDAVIK.ApplicationEvents
{
    public class FocusEvent : EventBase<bool>
    {
        private FocusEvent()
        {
            Application.focusChanged += RaiseEvent;
        }
        
        public override void Dispose()
        {
            base.Dispose();
            // The static Unity event holds a delegate to this instance, so without unhooking it
            // would keep the instance alive and still raising.
            Application.focusChanged -= RaiseEvent;
        }
    }
}
