/*
 * Carries the node_map string from the hub response; HubAPIProcessor wraps it in AdaptiveInfo.
 */
using Newtonsoft.Json;

namespace CYDAVIK.MasteryHub.API
{
    internal class AdaptiveInfoResponse
    {
        [JsonProperty("node_map")]
        public string NodeMap;
    }
}
