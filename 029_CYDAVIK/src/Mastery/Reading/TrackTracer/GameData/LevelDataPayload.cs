using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameData
{
    /// <summary>
    /// The level's rounds in the order they are played.
    /// </summary>
    internal class LevelDataPayload : GameDataPayload
    {
        [JsonProperty("round_data")]
        public RoundDataPayload[] Rounds { get; set; }
    }
}
