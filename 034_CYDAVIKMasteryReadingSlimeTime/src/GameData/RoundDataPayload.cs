/*
 * Describes one round as read by Newtonsoft.Json, with each property bound to the snake_case key
 * named in its JsonProperty attribute.
 */
using Newtonsoft.Json;
using CYDAVIK.Mastery.Reading.SlimeTime.Gameplay.Actions;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameData
{
    internal class RoundDataPayload
    {
        [JsonProperty("anchor")]
        public string AnchorWord { get; set; }

        [JsonProperty("target")]
        public string TargetWord { get; set; }

        [JsonProperty("action")]
        public GameplayActionType Action { get; set; }

        [JsonProperty("matches")]
        public bool Matches { get; set; }

        /// <summary>
        /// Nested lists of strings; the same shape and key reappear in
        /// SlimeTimeEndActivityDataPayload.
        /// </summary>
        [JsonProperty("rhyme_pairs")] 
        public List<List<string>> RhymePairs { get; set; }

        [JsonProperty("distractor")]
        public string Distractor { get; set; }
    }
}
