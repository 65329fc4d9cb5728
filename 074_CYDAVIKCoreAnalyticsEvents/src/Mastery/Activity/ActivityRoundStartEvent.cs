/*
 * Round start event giving the activity and round ids, the round index, and a round name and type.
 * Each field has a fixed snake_case key, and unset ints are written as 0.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityRoundStartEvent : IEvent<ActivityRoundStartEvent>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("activity_instance_id")]
        public string InstanceId;

        [JsonProperty("round_instance_id")]
        public string RoundInstanceId;

        [JsonProperty("round_index")]
        public int RoundIndex;

        [JsonProperty("round_name")]
        public string RoundName;

        [JsonProperty("round_type")]
        public string RoundType;

        public string EventType => "activity.round.start";
    }
}
