/*
 * JSON pairing of one letter with its voice-over addressable key.
 */
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.Elkonin
{
    public class LetterVOPair
    {
        [JsonProperty]
        public string Letter;
        [JsonProperty]
        public string VOAddressableKey;
    }
}
