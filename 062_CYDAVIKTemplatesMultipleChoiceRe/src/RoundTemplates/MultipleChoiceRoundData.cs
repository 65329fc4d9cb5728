using Newtonsoft.Json;

namespace CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates
{
    /// <summary>
    /// This class sets up a json object to hold round data for the multiple choice round
    /// </summary>
    public sealed class MultipleChoiceRoundData
    {
        // All the fields in this data structure are defined externally from the IPE.  No constructors or methods are.
        // defined within this class definition.  This only exists to map and validate the data from IPE.
    }

    /// <summary>
    /// One answer choice read from JSON; every property can be missing and then stays null.
    /// </summary>
    public sealed class MultipleChoiceOption
    {
        [JsonProperty] public string DisplayImage { get; private set; }

        [JsonProperty] public string AnswerValue { get; private set; }

        [JsonProperty] public string VoiceOverAudio { get; private set; }
        
        [JsonProperty] public string WrongAnswerFeedbackTwoAudioAddressableKey { get; private set; }

        [JsonProperty] public string DisplayText { get; private set; }

        /// <summary>
        /// Mapped from the "PhonemeData" key and only read through PhonemeType.
        /// </summary>
        [JsonProperty(PropertyName = "PhonemeData")]
        private PhonemeDataType _phonemeData { get; set; }

        public Reading.PhonemeService.PhonemeType PhonemeType
        {
            get
            {
                // With no phoneme object at all the result is None; an object with empty text
                // gives NA instead.
                if (_phonemeData != null)
                {
                    return _phonemeData.PhonemeType;
                }

                return Reading.PhonemeService.PhonemeType.None;
            }
        }

        private class PhonemeDataType
        {
            [JsonProperty("phoneme")] private string PhonemeText { get; set; }

            public Reading.PhonemeService.PhonemeType PhonemeType
            {
                get
                {
                    // The raw "phoneme" text is turned into the enum only when it is not empty.
                    if (!string.IsNullOrEmpty(PhonemeText))
                    {
                        return Reading.PhonemeService.PhonemeSettings.GetPhonemeTypeFromText(PhonemeText);
                    }

                    return Reading.PhonemeService.PhonemeType.NA;
                }
            }
        }
    }
}
