/*
 * Holds one compound-word item that Newtonsoft.Json reads from JSON: the correct prefix and
 * suffix, whether each is prefilled, prompt and audio strings, and the answer choices.
 */
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.WordCompleter
{
    public class WordCompleterCompoundWorkspaceData
    {
        // PropertyName should match JSON name provided by Content team
        [JsonProperty]
        public string CorrectPrefix { get; private set; }

        [JsonProperty]
        public string CorrectSuffix { get; private set; }

        [JsonProperty]
        public bool PrefixPrefilled { get; private set; }

        [JsonProperty]
        public bool SuffixPrefilled { get; private set; }


        [JsonProperty]
        public string GlobalPrompt { get; private set; }

        [JsonProperty]
        public string WordMeaningPrompt { get; private set; }

        [JsonProperty]
        public string CompletedWordAudio { get; private set; }

        [JsonProperty]
        public string MeaningAudio { get; private set; }

        /// <summary>
        /// Stays null if the JSON omits it.
        /// </summary>
        [JsonProperty]
        public Choice[] Choices { get; private set; }

    }
}
