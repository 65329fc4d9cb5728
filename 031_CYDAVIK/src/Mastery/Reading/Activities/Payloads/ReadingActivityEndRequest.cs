/*
 * Builds the end-of-activity request body with learning and BI analytics, plus, in the generic
 * form, an adaptive scoring payload of the caller's type.
 */
using System.Collections.Generic;
using CYDAVIK.ActivityServices.V1.Interfaces;
using Newtonsoft.Json;
using CYDAVIK.Mastery.Reading.Analytics.Payloads;

namespace CYDAVIK.Mastery.Reading.Activities.Payloads
{
    public class ReadingActivityEndRequest : IActivityEndRequest
    {
        /// <summary>
        /// These are explicit interface implementations, so they can be reached only through
        /// IActivityEndRequest. As non-public members they are left out of Newtonsoft
        /// serialization.
        /// </summary>
        string IActivityEndRequest.ActivityInstanceId { get; set; }
        string IActivityEndRequest.ActivitySpecificData { get; set; }
        List<IActivityInteractionEvent> IActivityEndRequest.ActivityInstanceLog { get; set; }

        [JsonProperty("learning_analytics")]
        public AnalyticsPayload AnalyticsPayload { get; set; }

        [JsonProperty("bi_analytics")]
        public BiAnalyticsPayload BiAnalyticsPayload { get; set; }
    }

    public class ReadingActivityEndRequest<T> : ReadingActivityEndRequest
    {
        [JsonProperty("adaptive_scoring")]
        public T AdaptiveScoringDataPayload { get; set; }

        /// <summary>
        /// The scoring payload is required at construction and is sent under "adaptive_scoring".
        /// </summary>
        public ReadingActivityEndRequest(T adaptiveScoringDataPayload)
        {
            AdaptiveScoringDataPayload = adaptiveScoringDataPayload;
        }
    }
}
