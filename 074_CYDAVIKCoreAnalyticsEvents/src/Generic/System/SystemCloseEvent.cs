/*
 * Close event with one serialized field, reason. SystemEventSubscriber always sets it to the same
 * fixed message.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Generic.System 
{
    public struct SystemCloseEvent : IEvent<SystemCloseEvent>
    {
        [JsonProperty("reason")]
        public string Reason;

        public string EventType => "system.close";
    }
}
