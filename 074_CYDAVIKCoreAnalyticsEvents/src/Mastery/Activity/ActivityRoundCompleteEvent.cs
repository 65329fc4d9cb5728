/*
 * Round completion event that locates the round within its activity instance. Unlike the round
 * start event, it has no round name or type but adds the question instance id and index.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityRoundCompleteEvent : IEvent<ActivityRoundCompleteEvent>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("activity_instance_id")]
        public string InstanceId;

        [JsonProperty("round_instance_id")]
        public string RoundInstanceId;

        [JsonProperty("round_index")]
        public int RoundIndex;

        [JsonProperty("question_instance_id")]
        public string QuestionInstanceId;

        [JsonProperty("question_index")]
        public int QuestionIndex;

        public string EventType => "activity.round.complete";
    }
}
