/*
 * Marks the end of a page within an activity instance. ActivityPageStartEvent has the same three
 * fields but the type activity.page.start.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityPageEndEvent : IEvent<ActivityPageEndEvent>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("activity_instance_id")]
        public string InstanceId;

        [JsonProperty("page_number")]
        public int PageNumber;

        public string EventType => "activity.page.end";
    }
}
