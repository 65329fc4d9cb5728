/*
 * Question completion event. It carries the question's place in its activity and round, its name
 * and type, the target, and the distractor strings.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityQuestionComplete : IEvent<ActivityQuestionComplete>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("mode")]
        public string Mode;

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

        [JsonProperty("target")]
        public string Target;

        /// <summary>
        /// Copying the struct copies only the array reference, so every copy sees any later change
        /// to the same array.
        /// </summary>
        [JsonProperty("distractors")]
        public string[] Distractors;

        public string EventType => "activity.question.complete";
    }
}
