/*
 * Carries one round's report at the end of the activity. It uses the same fields and JSON keys as
 * RoundDataPayload, plus the attempts made on that round.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay.Actions;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameData
{
    internal class SoundBlasterEndActivityDataPayload
    {
        [JsonProperty("word")]
        public string NonsenseWord { get; set; }
        
        [JsonProperty("correct_word")]
        public string CorrectWord { get; set; }
        
        [JsonProperty("phonemes")]
        public string[] Choices { get; set; }
        
        [JsonProperty("correct_phonemes")]
        public string[] Answer { get; set; }

        [JsonProperty("action")]
        public GameplayActionType Action { get; set; }
        
        [JsonProperty("position")]
        public int Position { get; set; }
        
        /// <summary>
        /// Each entry holds the phonemes chosen in one attempt. Nothing here creates the list, so
        /// it stays null until it is assigned.
        /// </summary>
        [JsonProperty("attempts")]
        public List<SoundBlasterAttemptDataPayload> Attempts { get; set; }
    }
}
