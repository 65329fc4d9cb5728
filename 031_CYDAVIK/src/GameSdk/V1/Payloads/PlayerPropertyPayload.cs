/*
 * One player property read from JSON: a key, a type name and a value, all kept as strings.
 */
namespace CYDAVIK.GameSdk.V1.Payloads
{
    using GameSdk.V1.Interfaces;
    using Newtonsoft.Json;

    public class PlayerPropertyPayload : IPlayerPropertyPayload
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
