/*
 * Extends the activity start response with the "activity_data" object as a payload and the
 * "adaptive_process_data" kept as a raw JObject, which LogStartActivity forwards.
 */
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics.LegacyPort
{
    public class LegacyPortReadingActivityStartResponse : ReadingActivityStartResponse
    {
        [JsonProperty("activity_data")]
        public LegacyPortActivityDataPayload LegacyPortActivityInfo { get; set; }
        
        [JsonProperty("adaptive_process_data")]
        public JObject AdaptiveProcessData { get; set; }
    }    
}
