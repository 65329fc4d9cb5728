/*
 * Event with no payload of its own, logged by SystemEventSubscriber when the lifecycle helper
 * reports a pause.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.General.System
{
    public struct SystemPauseStartEvent : IEvent<SystemPauseStartEvent>
    {
        public string EventType => "system.pause.start";
    }
}
