/*
 * Question start event with the same fields as ActivityQuestionComplete, mode included, but
 * declared in a different order and logged under activity.question.start.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityQuestionStart : IEvent<ActivityQuestionStart>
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

        [JsonProperty("question_name")]
        public string QuestionName;

        [JsonProperty("question_type")]
        public string QuestionType;

        [JsonProperty("mode")]
        public string Mode;

        [JsonProperty("target")]
        public string Target;

        /// <summary>
        /// Target is one string and Distractors is an array of strings. Null and an empty array are
        /// different values and serialize differently.
        /// </summary>
        [JsonProperty("distractors")]
        public string[] Distractors;

        public string EventType => "activity.question.start";
    }
}
