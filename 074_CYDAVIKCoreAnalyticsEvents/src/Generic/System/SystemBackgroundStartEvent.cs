/*
 * Event with no payload, logged by SystemEventSubscriber when the lifecycle helper signals
 * background start.
 */
using CYDAVIK.Core.Analytics.Client.Event;

namespace CYDAVIK.Core.Analytics.Events.Generic.System
{
    public struct SystemBackgroundStartEvent : IEvent<SystemBackgroundStartEvent>
    {
        public string EventType => "system.background.start";
    }
}
