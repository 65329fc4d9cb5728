/*
 * Activity start event giving the activity's place by module, node and lesson, its launch context,
 * and a free-form JObject of adaptive process data.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Activity
{
    public struct ActivityStartEvent : IEvent<ActivityStartEvent>
    {
        [JsonProperty("activity_id")]
        public string Id;

        [JsonProperty("mode")]
        public string Mode;

        [JsonProperty("activity_instance_id")]
        public string InstanceId;

        [JsonProperty("module_id")]
        public string ModuleId;

        [JsonProperty("node_id")]
        public string NodeId;

        [JsonProperty("lesson_id")]
        public string LessonId;

        [JsonProperty("launch_context")]
        public string LaunchContext;

        /// <summary>
        /// The JObject is written as nested JSON as it stands, so its keys are not governed by any
        /// JsonProperty name here.
        /// </summary>
        [JsonProperty("adaptive_process_data")]
        public JObject AdaptiveProcessData;

        public string EventType => "activity.start";
    }
}
