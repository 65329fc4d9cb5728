/*
 * JSON data for one draggable sorting item: its tags, label, optional phoneme, audio key and a
 * persist flag.
 */
using CYDAVIK.Reading.PhonemeService;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingDraggableData
    {
        [JsonProperty]
        public string[] Tags { get; private set; }
        
        [JsonProperty]
        public string Label { get; private set; }
        
        [JsonProperty("Phoneme")]
        private PhonemeData _phonemeData;
        
        [JsonIgnore]
        public PhonemeData Phoneme
        {
            // Never returns null; a missing phoneme yields a new empty PhonemeData on each access,
            // whose type is NA.
            get {
                if (_phonemeData != null) {
                    return _phonemeData;
                }
                else {
                    return new PhonemeData();
                }
            }
        }
        
        [JsonProperty]
        public string AudioAddressableKey { get; private set; }

        /// <summary>
        /// The only member with a public setter, so it can be changed after deserialization.
        /// </summary>
        [JsonProperty] 
        public bool IsPersist { get; set; }
    }
}
