/*
 * Activity settings read from JSON, holding the background music addressable key.
 */
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts
{
    public class WordLayoutsActivityData
    {
        [JsonProperty]
        public string BackgroundMusicAddressableKey { get; private set; }
    }
}
