/*
 * Describes one round as read from JSON, with the attributes mapping wire keys to properties:
 * phonemes to Choices and correct_phonemes to Answer.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay.Actions;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameData
{
    internal class RoundDataPayload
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
        
        /// <summary>
        /// Index into Answer, which LevelDataPayload reads only for substitute actions.
        /// </summary>
        [JsonProperty("position")]
        public int Position { get; set; }
    }
}
