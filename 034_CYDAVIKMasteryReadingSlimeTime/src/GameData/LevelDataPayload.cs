/*
 * Carries a level's array of rounds, read from the JSON key round_data; GameDataService logs its
 * length when it is stored.
 */
using Newtonsoft.Json;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameData
{
    internal class LevelDataPayload : GameDataPayload
    {
        [JsonProperty("round_data")]
        public RoundDataPayload[] Rounds { get; set; }

        public LevelDataPayload(RoundDataPayload[] rounds)
        {
            Rounds = rounds;
        }
    }
}
