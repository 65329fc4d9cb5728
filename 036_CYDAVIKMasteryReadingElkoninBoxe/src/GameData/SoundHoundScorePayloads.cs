using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData
{
    /// <summary>
    /// The sounds the learner had in the boxes at one submit.
    /// </summary>
    internal class SoundHoundAttemptDataPayload
    {
        [JsonProperty("selected_phonemes")] public string[] SelectedPhonemes { get; set; }
    }

    /// <summary>
    /// Report for one round: the round's fields under the names of RoundDataPayload, and every
    /// attempt.
    /// </summary>
    internal class SoundHoundEndActivityDataPayload
    {
        [JsonProperty("word_id")] public string WordId { get; set; }
        [JsonProperty("answer")] public string[] Answer { get; set; }
        [JsonProperty("action")] public TutorialStrategyType Action { get; set; }
        [JsonProperty("position")] public int Position { get; set; }
        [JsonProperty("attempts")] public List<SoundHoundAttemptDataPayload> Attempts { get; set; }
    }
}
