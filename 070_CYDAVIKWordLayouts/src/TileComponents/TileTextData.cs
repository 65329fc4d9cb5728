/*
 * Carries a tile's text, phoneme string and audio key, filled through JSON or the constructors,
 * since the setters are private.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace CYDAVIK.WordLayouts.TileComponents
{
    [System.Serializable]
    public class TileTextData
    {
        public TileTextData()
        {

        }

        public TileTextData(string text, string audioAddressableKey)
        {
            Text = text;
            AudioAddressableKey = audioAddressableKey;
        }
        public TileTextData(string text, string audioAddressableKey, string phoneme)
        {
            Text = text;
            AudioAddressableKey = audioAddressableKey;
            Phoneme = phoneme;
        }
        [JsonProperty]
        [field: SerializeField]
        public string Text { get; private set; }

        [JsonProperty]
        [field: SerializeField]
        public string Phoneme { get; private set; }
        
        /// <summary>
        /// Only this property lacks a field-level SerializeField. It is filled from JSON, but
        /// Unity's own serialization keeps no backing field for it.
        /// </summary>
        [JsonProperty]
        public PhonemeData PhonemeData { get; private set; }

        [JsonProperty]
        [field: SerializeField]
        public string AudioAddressableKey { get; private set; }

    }
}
