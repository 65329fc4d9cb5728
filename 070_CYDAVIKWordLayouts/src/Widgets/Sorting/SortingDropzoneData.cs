/*
 * JSON data for one sorting drop zone: matching tags, images, label, optional phoneme, and its
 * audio keys, including per-zone wrong-answer lines.
 */
using CYDAVIK.Reading.PhonemeService;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingDropzoneData
    {
        [JsonProperty]
        public string[] Tags { get; private set; }
        
        [JsonProperty]
        public string ImageAddressableKey { get; private set; }
        
        [JsonProperty]
        public string HighlightImageAddressableKey { get; private set; }
        
        [JsonProperty]
        public string Label { get; private set; }
        
        [JsonProperty("Phoneme")]
        private PhonemeData _phonemeData;
        
        [JsonIgnore]
        public PhonemeData Phoneme
        {
            get {
                // Never returns null: a missing "Phoneme" entry yields a fresh empty PhonemeData,
                // whose PhonemeType is NA.
                if (_phonemeData != null) {
                    return _phonemeData;
                }
                else {
                    return new PhonemeData();
                }
            }
        }
        
        [JsonProperty]
        public string AudioAddressablekey { get; private set; }

        [JsonProperty]
        public string BlurtAudioAddressableKey { get; private set; }

        [JsonProperty]
        public string WAFB2_Audio { get; private set; }
        
        [JsonProperty]
        public string WAFB3_Audio { get; private set; }

        /// <summary>
        /// Builds a new array on each access by removing spaces from each tag and lower-casing it;
        /// for example " Long A" becomes "longa".
        /// </summary>
        public string[] TrimmedTags
        {
            get
            {
                var result = new System.Collections.Generic.List<string>();
                // Tags must be set, since iterating a null array throws.
                foreach (string tag in Tags)
                {
                    // Only the space character is removed; tabs and other whitespace are kept.
                    var trimmedTag = tag.Replace(" ", "");
                    result.Add(trimmedTag.ToLower());
                }

                return result.ToArray();
            }
        }
    }
}
