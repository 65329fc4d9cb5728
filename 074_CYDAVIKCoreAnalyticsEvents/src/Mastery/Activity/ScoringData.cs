/*
 * Score details nested under scoring_info in ActivityScoringEvent: attempt index, score, hint
 * count and a content value string.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ScoringData
    {
        [JsonProperty("attempt_index")]
        public int AttemptIndex;

        [JsonProperty("score")]
        public int Score;

        [JsonProperty("content_value")]
        public string ContentValue;

        [JsonProperty("hints")]
        public int Hints;
    }
}
