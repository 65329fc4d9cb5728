/*
 * Carries a whole word's text plus two audio keys, one for normal reading and one for elongated
 * reading, all filled from JSON.
 */
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.TileComponents
{
    [System.Serializable]
    public sealed class WholeWordData
    {
        public WholeWordData() { }

        [JsonProperty]
        public string Text { get; private set; }

        [JsonProperty]
        public string NormalAudioAddressableKey { get; private set; }
        [JsonProperty]
        public string ElongatedAudioAddressableKey { get; private set; }
    }

}
