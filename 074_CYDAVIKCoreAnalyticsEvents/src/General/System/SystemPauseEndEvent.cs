/*
 * Event with no payload of its own, logged by SystemEventSubscriber when the app resumes. It
 * carries only its type name.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.General.System
{
    public struct SystemPauseEndEvent : IEvent<SystemPauseEndEvent>
    {
        public string EventType => "system.pause.end";
    }
}
