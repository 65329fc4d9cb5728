/*
 * Round settings read from JSON: the answer, the choices shown as tokens, the blurt's phoneme, and
 * voice-over keys for the blurt, chant and wrong-answer feedback.
 */
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.LetterSoundCorrespondence
{
    public class LetterSoundCorrespondenceWorkspaceData
    {
        [JsonProperty] public string CorrectAnswer;
        [JsonProperty("Phoneme")] private PhonemeData _phonemeData;
        [JsonProperty] public string Waf2DatasetVo;
        [JsonProperty] public string Waf3DatasetVo1;
        [JsonProperty] public string Waf3DatasetVo2;
        [JsonProperty] public string Waf3DatasetVo3;
        [JsonProperty] public string Waf3DatasetVo4;
        [JsonProperty] public string MnemonicChant;
        [JsonProperty] public string BlurtSound { get; private set; }
        [JsonProperty] public string[] Choices { get; private set; }
        /// <summary>
        /// Never null; with no "Phoneme" in the JSON, each read returns a new default PhonemeData.
        /// </summary>
        [JsonIgnore] public PhonemeData Phoneme => _phonemeData ?? new PhonemeData();
    }
}
