/*
 * Video cancel event tying a video instance to its activity and, optionally, its round and
 * question. It also records a playback position and a cancel reason.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Video
{
    public struct VideoCancelEvent : IEvent<VideoCancelEvent>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("activity_instance_id")]
        public string InstanceId;

        /// <summary>
        /// Round and question instance ids are left out of the JSON when null, so a video outside a
        /// round or question can leave them unset.
        /// </summary>
        [JsonProperty("round_instance_id", NullValueHandling = NullValueHandling.Ignore)]
        public string RoundInstanceId;

        [JsonProperty("question_instance_id", NullValueHandling = NullValueHandling.Ignore)]
        public string QuestionInstanceId;

        [JsonProperty("video_instance_id")]
        public string VideoInstanceId;

        [JsonProperty("video_position")]
        public int VideoPosition;
        [JsonProperty("cancel_reason")]
        public string CancelReason;
        
        public string EventType => "video.cancel";
    }
}
