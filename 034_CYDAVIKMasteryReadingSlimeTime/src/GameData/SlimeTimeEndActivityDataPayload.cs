/*
 * Reports a finished round with the same anchor, target, distractor, action, matches and
 * rhyme_pairs keys as RoundDataPayload, plus an attempts list of SlimeTimeAttemptDataPayload
 * entries.
 */
using Newtonsoft.Json;
using CYDAVIK.Mastery.Reading.SlimeTime.Gameplay.Actions;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameData
{
    internal class SlimeTimeEndActivityDataPayload
    {
        [JsonProperty("anchor")]
        public string AnchorWord { get; set; }

        [JsonProperty("target")]
        public string TargetWord { get; set; }

        [JsonProperty("distractor")]
        public string Distractor { get; set; }

        [JsonProperty("action")]
        public GameplayActionType Action { get; set; }

        [JsonProperty("matches")]
        public bool Matches { get; set; }

        [JsonProperty("rhyme_pairs")]
        public List<List<string>> RhymePairs { get; set; }

        /// <summary>
        /// Stays null unless set, and Newtonsoft.Json writes that null by default when serializing.
        /// </summary>
        [JsonProperty("attempts")]
        public List<SlimeTimeAttemptDataPayload> Attempts { get; set; }
    }
}
