/*
 * Scoring event that places a score in its activity, round and question, and nests the score
 * details as a ScoringData value.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityScoringEvent : IEvent<ActivityScoringEvent>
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

        [JsonProperty("round_name")]
        public string RoundName;

        [JsonProperty("question_instance_id")]
        public string QuestionInstanceId;

        [JsonProperty("question_index")]
        public int QuestionIndex;

        /// <summary>
        /// ScoringData is a struct, so this field is never null. If left unset, it holds zero
        /// counts and a null content value.
        /// </summary>
        [JsonProperty("scoring_info")]
        public ScoringData ScoringInfo;

        public string EventType => "activity.scoring";
    }
}
