/*
 * Forwards Unity's Application.quitting callback to this event's subscribers by hooking RaiseEvent
 * in the constructor and unhooking it on Dispose.
 */
using CYDAVIK.EventsFramework;
using UnityEngine;

namespace CYDAVIK.ApplicationEvents
{
    public sealed class ShutdownEvent : EventBase
    {
        private ShutdownEvent()
        {
            Application.quitting += RaiseEvent;
        }
        
        public override void Dispose()
        {
            base.Dispose();
            // Unhooking releases the static event's reference to this instance, so a disposed
            // event is no longer raised on quit.
            Application.quitting -= RaiseEvent;
        }
    }
}
