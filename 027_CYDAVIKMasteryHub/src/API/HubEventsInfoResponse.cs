/*
 * Holds the hub_events section's FTUE status, which HubAPIProcessor wraps in HubEventsInfo.
 */
using CYDAVIK.MasteryHub.Data;
using Newtonsoft.Json;

namespace CYDAVIK.MasteryHub.API
{
    internal class HubEventsInfoResponse
    {
        [JsonProperty("ftue_status")]
        public FtueStatus FtueStatus { get; private set; }
    }
}
