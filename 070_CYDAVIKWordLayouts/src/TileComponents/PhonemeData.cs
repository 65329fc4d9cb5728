/*
 * Holds a phoneme string read from the JSON key "phoneme" and works out its phoneme type on every
 * read: NA when the text is null or empty, otherwise whatever PhonemeSettings maps it to.
 */
using CYDAVIK.Reading.PhonemeService;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.TileComponents
{
    public class PhonemeData
    {
        [JsonProperty("phoneme")]
        public string PhonemeText { get; private set; }

        public PhonemeType PhonemeType
        {
            get
            {
                if (string.IsNullOrEmpty(PhonemeText))
                    return PhonemeType.NA;

                return PhonemeSettings.GetPhonemeTypeFromText(PhonemeText);
            }
        }
    }
}
