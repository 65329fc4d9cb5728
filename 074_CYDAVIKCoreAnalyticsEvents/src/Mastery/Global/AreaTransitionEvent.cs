/*
 * Transition event between two areas, giving the source and the destination each by id and name,
 * plus a referrer string. All five fields are strings, and any left unset stay null.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Global
{
    public struct AreaTransitionEvent : IEvent<AreaTransitionEvent>
    {
        [JsonProperty("destination_id")]
        public string DestinationId;

        [JsonProperty("destination_name")]
        public string DestinationName;
        
        [JsonProperty("referrer")]
        public string Referrer;
        
        [JsonProperty("source_id")]
        public string SourceId;
        
        [JsonProperty("source_name")]
        public string SourceName;

        public string EventType => "area.transition";
    }
}
