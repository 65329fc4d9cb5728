/*
 * One attempt record; AttemptedSet takes any value, serialized under attempted_set.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameData
{
    internal class SlimeTimeAttemptDataPayload
    {
        [JsonProperty("attempted_set")]
        public object AttemptedSet { get; set; }
    }
}
