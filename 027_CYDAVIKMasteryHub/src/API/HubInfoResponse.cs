/*
 * Root of the deserialized hub reply, with one property per top-level JSON key; CreateHubInfo
 * dereferences each one, so every key is required for a successful mapping.
 */
using CYDAVIK.MasteryHub.Data;
using Newtonsoft.Json;

namespace CYDAVIK.MasteryHub.API
{
    internal class HubInfoResponse
    {
        [JsonProperty("activities")]
        public ActivityInfoResponse[] ActivityInfoResponses { get; private set; }

        [JsonProperty("daily_meter")]
        public DailyMeterInfoResponse DailyMeterInfoResponse { get; private set; }

        [JsonProperty("hub_events")]
        public HubEventsInfoResponse HubEventsInfoResponse { get; private set; }


        [JsonProperty("adaptive_info")]
        public AdaptiveInfoResponse AdaptiveInfoResponse { get; private set; }
    }
}
