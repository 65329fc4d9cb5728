/*
 * Video start event identifying the activity, an optional round and question, and the video
 * instance. It also gives the video's id, name, URL and duration.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Video
{
    public struct VideoStartEvent : IEvent<VideoStartEvent>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("activity_instance_id")]
        public string InstanceId;

        [JsonProperty("round_instance_id", NullValueHandling = NullValueHandling.Ignore)]
        public string RoundInstanceId;

        [JsonProperty("question_instance_id", NullValueHandling = NullValueHandling.Ignore)]
        public string QuestionInstanceId;

        [JsonProperty("video_instance_id")]
        public string VideoInstanceId;

        [JsonProperty("video_id")]
        public string VideoId;

        [JsonProperty("video_name")]
        public string VideoName;

        [JsonProperty("video_url")]
        public string VideoUrl;

        /// <summary>
        /// VideoDuration is an int, so an unknown duration is written as 0. This type does not fix
        /// its unit.
        /// </summary>
        [JsonProperty("video_duration")]
        public int VideoDuration;

        public string EventType => "video.start";
    }
}
