/*
 * Records the phonemes a player selected in one attempt, under the key selected_phonemes.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameData
{
    internal class SoundBlasterAttemptDataPayload
    {
        [JsonProperty("selected_phonemes")] public string[] SelectedPhonemes { get; set; }
    }
}
