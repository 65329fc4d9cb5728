using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.GameData
{
    /// <summary>
    /// The activity start payload's game data: the rounds (story pages) in play order.
    /// </summary>
    internal class LevelDataPayload : GameDataPayload
    {
        [JsonProperty("round_data")]
        public RoundDataPayload[] Rounds { get; set; }
    }

    /// <summary>
    /// One round of the reading; the pages' sentences come from the gameplay settings, so a round
    /// carries no fields the game reads.
    /// </summary>
    internal class RoundDataPayload
    {
    }

    /// <summary>
    /// Blend values keyed by sound.
    /// </summary>
    internal class PhonemeBlendDataPayload
    {
        public System.Collections.Generic.Dictionary<string, int> BlendValues { get; set; }
    }
}
