/*
 * Marks a page starting within an activity instance, identified by activity id, instance id and
 * page number. ActivityPageEndEvent has the matching end type.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityPageStartEvent : IEvent<ActivityPageStartEvent>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("activity_instance_id")]
        public string InstanceId;

        [JsonProperty("page_number")]
        public int PageNumber;

        public string EventType => "activity.page.start";
    }
}
