/*
 * Records a hint given during an activity. It uses the same activity, round and question placement
 * as the feedback event, plus a hint type and index.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityHintEvent : IEvent<ActivityHintEvent>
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

        [JsonProperty("hint_type")]
        public string HintType;

        /// <summary>
        /// HintIndex is a plain int: an unset index is written as 0 and cannot be told apart from a
        /// real 0.
        /// </summary>
        [JsonProperty("hint_index")]
        public int HintIndex;

        public string EventType => "activity.hint";
    }
}
