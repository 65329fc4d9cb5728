/*
 * Records which activity ids a recommendation returned and which of them were displayed, with the
 * adaptive version and ftue status as strings. It has no activity instance id.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{

    public struct ActivityRecommendationEvent : IEvent<ActivityRecommendationEvent>
    {
        [JsonProperty("adaptive_version")]
        public string AdaptiveVersion;

        [JsonProperty("ftue_status")]
        public string FtueStatus;

        [JsonProperty("received_activity_ids")]
        public string[] ReceivedActivityIds;

        [JsonProperty("displayed_activity_ids")]
        public string[] DisplayedActivityIds;

        public string EventType => "activity.recommendation";
    }
}
