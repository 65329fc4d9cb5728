/*
 * Describes an activity as read from JSON and serves as IActivityInfo. Three properties map to
 * differently named keys: "image", "hub_icon" (read into the ActivityType enum) and "vo_script".
 * BuildId, Priority and Type carry no attribute and use Newtonsoft's default naming.
 */
using System;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.Activities.Payloads
{
    public class ActivityDataPayload : IActivityInfo
    {
        [JsonProperty]
        public string Id { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public string Label { get; set; }

        [JsonProperty("image")]
        public string ActivityBoxTextureUrl { get; set; }

        [JsonProperty("hub_icon")]
        public ActivityType ActivityType { get; set; }

        [JsonProperty("vo_script")]
        public string VoiceName { get; set; }

        public int BuildId { get; set; }
        public int Priority { get; set; }
        public string Type { get; set; }
    }
}
