using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData
{
    /// <summary>
    /// The level's rounds as received at activity start. Slashes are taken off the answer sounds
    /// ("/k/" becomes "k"), as the blurts' sound ids carry none; the score service puts them back.
    /// </summary>
    internal class LevelDataPayload : GameDataPayload
    {
        [JsonProperty("round_data")]
        public RoundDataPayload[] Rounds { get; private set; }

        public LevelDataPayload(RoundDataPayload[] rounds)
        {
            Rounds = rounds;
            foreach (var round in Rounds)
            {
                for (var i = 0; i < round.Answer.Length; i++)
                {
                    round.Answer[i] = round.Answer[i].Replace("/", "");
                }
            }
        }
    }

    /// <summary>
    /// One round: the word, its sounds in order and the kind of round.
    /// </summary>
    internal class RoundDataPayload
    {
        [JsonProperty("word_id")]
        public string WordId { get; set; }

        [JsonProperty("answer")]
        public string[] Answer { get; set; }

        [JsonProperty("action")]
        public TutorialStrategyType Action { get; set; }

        /// <summary>
        /// Index into Answer of the sound the round asks for (single sound rounds).
        /// </summary>
        [JsonProperty("position")]
        public int Position { get; set; }
    }
}
