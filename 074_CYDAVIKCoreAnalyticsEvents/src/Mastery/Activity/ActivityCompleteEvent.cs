/*
 * Completion event for one activity instance, carrying the activity id, instance id and a
 * forced-result string, each under a snake_case key.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityCompleteEvent : IEvent<ActivityCompleteEvent>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("activity_instance_id")]
        public string InstanceId;

        [JsonProperty("forced_result")]
        public string ForcedResult;

        public string EventType => "activity.complete";
    }
}
