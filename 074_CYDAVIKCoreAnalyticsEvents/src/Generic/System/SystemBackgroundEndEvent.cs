/*
 * Event with no payload, logged by SystemEventSubscriber when the lifecycle helper reports
 * background end.
 */
using CYDAVIK.Core.Analytics.Client.Event;

namespace CYDAVIK.Core.Analytics.Events.Generic.System
{
    public struct SystemBackgroundEndEvent : IEvent<SystemBackgroundEndEvent>
    {
        public string EventType => "system.background.end";
    }
}
