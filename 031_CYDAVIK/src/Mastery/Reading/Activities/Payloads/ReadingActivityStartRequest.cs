/*
 * Activity start request that also carries BI analytics under "bi_analytics".
 */
using CYDAVIK.Mastery.Reading.Analytics.Payloads;
using CYDAVIK.ActivityServices.V1.Payloads;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.Activities.Payloads
{
    public class ReadingActivityStartRequest : ActivityStartRequest
    {
        [JsonProperty("bi_analytics")]
        public BiAnalyticsPayload BiAnalyticsPayload { get; set; }

        /// <summary>
        /// The activity id is passed unchanged to the base request.
        /// </summary>
        public ReadingActivityStartRequest(string activityId) : base(activityId)
        {
        }
    }
}
