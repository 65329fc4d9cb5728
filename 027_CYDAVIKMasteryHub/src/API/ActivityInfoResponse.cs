/*
 * Holds one activity entry as Newtonsoft.Json deserializes it from the hub response;
 * HubAPIProcessor copies these fields into ActivityInfo, with activity_id becoming Cid.
 */
using Newtonsoft.Json;

namespace CYDAVIK.MasteryHub.API
{
    internal class ActivityInfoResponse
    {
        [JsonProperty("activity_id")]
        public string ActivityId { get; private set; }

        [JsonProperty("module_id")]
        public string ModuleId { get; private set; }

        [JsonProperty("node_id")]
        public string NodeId { get; private set; }

        [JsonProperty("activity_type")]
        public string ActivityType { get; private set; }

        [JsonProperty("hub_data")]
        public HubData HubAssetData { get; private set; }
        
        /// <summary>
        /// Nested asset data; when hub_data is absent HubAssetData stays null, which
        /// HubAPIProcessor handles with null-conditional reads.
        /// </summary>
        internal class HubData
        {
            [JsonProperty("catalog_urls")]
            public string[] CatalogUrls { get; private set; }

            [JsonProperty("box_art_addressable_key")]
            public string BoxArtAddressableKey { get; private set; }
        }
    }
}
