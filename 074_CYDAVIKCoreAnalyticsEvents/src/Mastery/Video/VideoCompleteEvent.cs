/*
 * Video completion event identifying the activity and the video instance. The round and question
 * instance ids are included only when not null, because NullValueHandling.Ignore drops them
 * otherwise.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Video
{
    public struct VideoCompleteEvent : IEvent<VideoCompleteEvent>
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

        public string EventType => "video.complete";
    }
}
