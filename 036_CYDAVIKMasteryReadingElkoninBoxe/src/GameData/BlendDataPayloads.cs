using System.Collections.Generic;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData
{
    /// <summary>
    /// Maps a sound to the blend value of its phoneme animation.
    /// </summary>
    internal class PhonemeBlendDataPayload
    {
        [JsonProperty] public Dictionary<string, int> BlendValues { get; private set; }
    }

    /// <summary>
    /// Maps a word to the number of its elongated sequence, and each sequence number to the time
    /// gaps between its phonemes.
    /// </summary>
    internal class ElongatedWordBlendDataPayload
    {
        [JsonProperty] public Dictionary<string, int> BlendValues { get; private set; }
        [JsonProperty] public Dictionary<int, float[]> PhonemeIntervals { get; private set; }
    }

    /// <summary>
    /// Maps a word to the phoneme animation its final sound plays.
    /// </summary>
    internal class FinalWordPhonemeDataPayload
    {
        [JsonProperty] public Dictionary<string, string> BlendValues { get; private set; }
    }
}
