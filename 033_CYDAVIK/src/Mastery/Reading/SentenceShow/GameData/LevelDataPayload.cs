using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.SentenceShow.GameData
{
    /// <summary>
    /// The level's game data from the activity start: its kind and its rounds in play order (a
    /// first round with the action "intro" only shows its picture).
    /// </summary>
    internal class LevelDataPayload : GameDataPayload
    {
        [JsonProperty("level_type")]
        public string LevelType { get; set; }

        [JsonProperty("rounds")]
        public RoundDataPayload[] Rounds { get; set; }

        public LevelDataPayload()
        {
        }

        public LevelDataPayload(RoundDataPayload[] rounds)
        {
            Rounds = rounds;
        }
    }

    /// <summary>
    /// One round: the sentence to build (with its end punctuation), its word tiles and the
    /// distractor tiles.
    /// </summary>
    internal class RoundDataPayload
    {
        [JsonProperty("action")]
        public string Action { get; set; }

        /// <summary>
        /// Prefix of the round's sprite and voice-over banks.
        /// </summary>
        [JsonProperty("module")]
        public string Module { get; set; }

        [JsonProperty("correct_answer")]
        public string CorrectAnswer { get; set; }

        [JsonProperty("tile_words")]
        public string[] TileWords { get; set; }

        [JsonProperty("distractors")]
        public string[] Distractors { get; set; }
    }

    /// <summary>
    /// Blend values keyed by sound.
    /// </summary>
    internal class PhonemeBlendDataPayload
    {
        public Dictionary<string, int> BlendValues { get; set; }
    }
}
