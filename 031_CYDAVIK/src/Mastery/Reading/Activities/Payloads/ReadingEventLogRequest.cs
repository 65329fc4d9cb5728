/*
 * Request body that sends one learning analytics payload under "learning_analytics".
 */
using CYDAVIK.Mastery.Reading.Analytics.Payloads;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.Activities.Payloads
{
    public class ReadingEventLogRequest
    {
        [JsonProperty("learning_analytics")]
        public AnalyticsPayload AnalyticsPayload { get; set; }

        public ReadingEventLogRequest(AnalyticsPayload analyticsPayload)
        {
            AnalyticsPayload = analyticsPayload;
        }
    }
}
