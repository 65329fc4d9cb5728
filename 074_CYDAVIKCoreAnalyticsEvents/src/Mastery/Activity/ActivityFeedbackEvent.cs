/*
 * Records feedback shown during an activity. It places the feedback by activity, round and
 * question, and gives it a type and an index.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityFeedbackEvent : IEvent<ActivityFeedbackEvent>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("mode")]
        public string Mode;

        [JsonProperty("activity_instance_id")]
        public string InstanceId;

        /// <summary>
        /// These instance ids have no NullValueHandling override, unlike those in the cancel event.
        /// Whether a null is written therefore depends on the serializer's settings.
        /// </summary>
        [JsonProperty("round_instance_id")]
        public string RoundInstanceId;

        [JsonProperty("round_index")]
        public int RoundIndex;

        [JsonProperty("question_instance_id")]
        public string QuestionInstanceId;

        [JsonProperty("question_index")]
        public int QuestionIndex;

        [JsonProperty("feedback_type")]
        public string FeedbackType;

        [JsonProperty("feedback_index")]
        public int FeedbackIndex;

        public string EventType => "activity.feedback";
    }
}
