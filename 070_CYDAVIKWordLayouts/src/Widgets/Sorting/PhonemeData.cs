/*
 * Holds one phoneme string, read from the JSON key "phoneme", and works out its PhonemeType from
 * that text through PhonemeSettings each time the type is read.
 */
using CYDAVIK.Reading.PhonemeService;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class PhonemeData
    {
        [JsonProperty("phoneme")] 
        public string PhonemeText { get; private set; }
        
        /// <summary>
        /// Not cached: PhonemeSettings is asked again on every read.
        /// </summary>
        public PhonemeType PhonemeType
        {
            get
            {
                // Empty or missing phoneme text maps to NA without consulting PhonemeSettings.
                if (!string.IsNullOrEmpty(PhonemeText))
                {
                    return PhonemeSettings.GetPhonemeTypeFromText(PhonemeText);
                }

                return PhonemeType.NA;
            }
        }
    }
}
