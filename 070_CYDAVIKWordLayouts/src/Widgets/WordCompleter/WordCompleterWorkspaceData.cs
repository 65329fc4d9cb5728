/*
 * Newtonsoft-bound data for a word completer: the word split into prefix and suffix, prompts,
 * audio keys and answer choices. Phoneme values are read from private JSON properties and exposed
 * with defaults for missing data.
 */
using CYDAVIK.Reading.PhonemeService;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.WordCompleter
{
    public class WordCompleterWorkspaceData
    {
        [JsonProperty] public string CorrectAnswer { get; private set; }
        [JsonProperty] public string Prefix { get; private set; }
        [JsonProperty] public string Suffix { get; private set; }
        [JsonProperty] public string GlobalPrompt { get; private set; }
        [JsonProperty] public string WordMeaningPrompt { get; private set; }
        /// <summary>
        /// The private property is filled from the "WordPhoneme" JSON field; WordPhoneme below
        /// wraps it.
        /// </summary>
        [JsonProperty("WordPhoneme")] private Phoneme _phonemeData { get; set; }
        /// <summary>
        /// Never null: a missing field yields a new Phoneme whose PhonemeType is null.
        /// </summary>
        [JsonIgnore] public Phoneme WordPhoneme => _phonemeData ?? new Phoneme();
        [JsonProperty] public string Word { get; private set; }
        [JsonProperty] public string WordAudio { get; private set; }
        [JsonProperty] public string CompletedWordAudio { get; private set; }
        [JsonProperty] public string WAFB2 { get; private set; }
        [JsonProperty] public string WrongAnswerFeedbackTwoAudioAddressableKey { get; private set; }
        [JsonProperty] public string WrongAnswerFeedbackThreeAudioAddressableKey { get; private set; }
        [JsonProperty] public string CorrectAnswerFeedbackAudioAddressableKey { get; private set; }
        [JsonProperty] public Choice[] Choices { get; private set; }
    }

    public class Phoneme
    {
        /// <summary>
        /// Maps the lowercase "phoneme" JSON field.
        /// </summary>
        [JsonProperty("phoneme")] public string PhonemeType { get; private set; }
    }

    public class Choice
    {
        /// <summary>
        /// Filled from the "Phoneme" JSON field; only its type string is exposed, through the
        /// property below.
        /// </summary>
        [JsonProperty("Phoneme")] private Phoneme _phoneme { get; set; }

        /// <summary>
        /// Falls back to the NA name when the phoneme object is missing or its type is null
        /// or empty.
        /// </summary>
        [JsonIgnore] public string Phoneme => _phoneme != null && !string.IsNullOrEmpty(_phoneme.PhonemeType) ? _phoneme.PhonemeType : PhonemeType.NA.ToString();

        [JsonProperty] public string Value { get; set; }

        [JsonProperty] public string Sound { get; set; }

        [JsonProperty] public string Feedback { get; set; }
    }
}
