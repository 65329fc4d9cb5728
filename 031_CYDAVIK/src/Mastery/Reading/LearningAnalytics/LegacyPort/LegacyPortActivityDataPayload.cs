/*
 * Redeclares each inherited property with new and JsonProperty, so deserialization fills these
 * members; code that reads through a base-typed reference sees the hidden base properties instead.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics.LegacyPort
{
    public class LegacyPortActivityDataPayload : ILegacyPortActivityInfo
    {
        [JsonProperty]
        public new string Id { get; set; }
        
        [JsonProperty]
        public new string Level { get; set; }
        
        [JsonProperty]
        public new string NodeId { get; set; }
        
        [JsonProperty]
        public new string ModuleId { get; set; }
    }
}
