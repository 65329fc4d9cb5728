// PhonemeData.cs
// PhonemeData class to hold the phoneme data.

using Newtonsoft.Json;
using CYDAVIK.Reading.PhonemeService;

namespace CYDAVIK.WordLayouts.Widgets.LetterSoundCorrespondence
{
    /// <summary>
    /// Holds one phoneme entry read from JSON; the "phoneme" key sets PhonemeText, and the type is
    /// derived from it on each read rather than stored.
    /// </summary>
    public class PhonemeData
    {
        /// <summary>
        /// String that represents the phoneme text.
        /// </summary>
        [JsonProperty("phoneme")]
        public string PhonemeText { get; private set; }

        /// <summary>
        /// The phoneme type of the phoneme text.
        /// </summary>
        /// <returns>Returns the phoneme type.</returns>
        /// <remarks>
        /// If the PhonemeText is null or empty, the phoneme type is Unknown.
        /// </remarks>
        public PhonemeType PhonemeType => string.IsNullOrEmpty(PhonemeText) ? PhonemeType.NA : PhonemeSettings.GetPhonemeTypeFromText(PhonemeText);
    }
}
