/*
 * Cancel event for an activity. It records where the activity stopped by activity, round and
 * question ids and indexes, plus a reason string.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityCancelEvent : IEvent<ActivityCancelEvent>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("activity_instance_id")]
        public string InstanceId;

        /// <summary>
        /// NullValueHandling.Ignore drops the round and question instance ids from the JSON when
        /// they are null. The int indexes are always written, as 0 if unset.
        /// </summary>
        [JsonProperty("round_instance_id", NullValueHandling = NullValueHandling.Ignore)]
        public string RoundInstanceId;

        [JsonProperty("round_index")]
        public int RoundIndex;

        [JsonProperty("question_instance_id", NullValueHandling = NullValueHandling.Ignore)]
        public string QuestionInstanceId;

        [JsonProperty("question_index")]
        public int QuestionIndex;

        [JsonProperty("cancel_reason")]
        public string CancelReason;

        public string EventType => "activity.cancel";
    }
}
