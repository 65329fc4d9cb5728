/*
 * Holds the four values of a Bi analytics payload: tracking cookie, app version, curriculum id and
 * page detail, all set by the constructor and all marked for JSON serialization.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.Analytics.Payloads
{
    /// <summary>
    /// Event tracking interop payload.
    /// </summary>
    public class BiAnalyticsPayload
    {
        /// <summary>
        /// JsonProperty marks each property for serialization explicitly.
        /// </summary>
        [JsonProperty]
        public string TrackCookie { get; set; }
        [JsonProperty]
        public string MobileAppVersion { get; set; }
        [JsonProperty]
        public string CurriculumId { get; set; }
        [JsonProperty]
        public string PageDetail { get; set; }

        public BiAnalyticsPayload
        (
            string trackCookie,
            string mobileAppVersion,
            string curriculumid,
            string pageDetail
        )
        {
            this.TrackCookie = trackCookie;
            this.MobileAppVersion = mobileAppVersion;
            this.CurriculumId = curriculumid;
            this.PageDetail = pageDetail;
        }
    }
}
