/*
 * Describes the JSON that Json.NET turns into GeneralSettings: typed keys, ids and mode, plus raw
 * JToken and JObject members that are left for later parsing. RoundData nests the
 * TemplateRoundData array that RuntimeDataService passes to a new TemplateRuntimeData.
 */
namespace CYDAVIK.TemplatesRuntimeData.API.Data
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class GeneralSettings
    {
        /// <summary>
        /// The setters are private, and the JsonProperty attribute is what lets Json.NET assign
        /// them during deserialization. Code outside the class can only read the loaded values.
        /// </summary>
        [JsonProperty("ActivityTemplateAddressableKey")]
        public string ActivityTemplateAddressableKey { get; private set; }

        [JsonProperty("ActivityTemplateData")]
        public JToken[] ActivityTemplateData { get; private set; }

        [JsonProperty("ThemeSettings")]
        public ThemeSettings ThemeSettings { get; private set; }

        [JsonProperty("RoundData")]
        public RoundData RoundData { get; private set; }
        
        [JsonProperty("ActivityTransitionDefinitions")]
        public JToken ActivityTransitionDefinitions { get; private set; }

        /// <summary>
        /// These JSON keys are snake_case while the ones above are PascalCase, so each one must
        /// match the payload exactly.
        /// </summary>
        [JsonProperty("activity_id")]
        public long ActivityId { get; private set; }

        [JsonProperty("mode")]
        public string Mode { get; private set; }

        [JsonProperty("module_id")]
        public long ModuleId { get; private set; }

        [JsonProperty("node_id")]
        public long NodeId { get; private set; }
        
        [JsonProperty("adaptive_process_data")]
        public JObject AdaptiveProcessData { get; private set; }
    }

    public class RoundData
    {
        [JsonProperty("Rounds")]
        public TemplateRoundData[] Rounds { get; private set; }
    }

    public class ThemeSettings
    {
        [JsonProperty("background_addressable_key")]
        public string BackgroundAddressableKey { get; private set; }
    }
}
