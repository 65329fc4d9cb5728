using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService.Data;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CYDAVIK.WordLayouts.Widgets.WordBreaker
{
    /// <summary>
    /// Workspace settings for one word-breaker activity, filled from JSON by Newtonsoft.Json
    /// through the private setters marked JsonProperty.
    /// </summary>
    public sealed class WordBreakerWorkspaceData
    {
        [JsonProperty] public List<string> CorrectAnswers { get; private set; } = new List<string>();
        [JsonProperty] public TileMaterialColor TileColor { get; private set; }
        [JsonProperty] public string TileWordAudio { get; private set; }
        [JsonProperty] public string WrongAnswerFeedbackTwoAudioAddressableKey { get; private set; }
        [JsonProperty] public string WrongAnswerFeedbackThreeAudioAddressableKey { get; private set; }
        [JsonProperty] public string CorrectAnswerFeedbackAudioAddressableKey { get; private set; }
        [JsonProperty("PhonemeData")]
        private PhonemeDataType _phonemeData { get; set; }
        /// <summary>
        /// With no "PhonemeData" object in the JSON this falls back to None, while an object whose
        /// "phoneme" text is empty gives NA, so the two missing cases differ.
        /// </summary>
        public PhonemeType PhonemeType => _phonemeData != null ? _phonemeData.PhonemeType : PhonemeType.None;


        private class PhonemeDataType
        {
            [JsonProperty("phoneme")]
            // convert this to PhonemeType enum on behalf of the workspace data
            private string PhonemeText { get; set; }
            /// <summary>
            /// An empty or null phoneme string maps to NA instead of being parsed.
            /// </summary>
            public PhonemeType PhonemeType => !string.IsNullOrEmpty(PhonemeText) ? PhonemeSettings.GetPhonemeTypeFromText(PhonemeText) : PhonemeType.NA;
        }
    }
}
