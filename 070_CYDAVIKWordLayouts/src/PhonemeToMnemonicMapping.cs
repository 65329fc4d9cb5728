using System.Collections.Generic;
using CYDAVIK.Reading.PhonemeService;

namespace CYDAVIK.WordLayouts
{
    /// <summary>
    /// Class to hold the relation between the Phoneme type enum an the Mnemonic addressable
    /// </summary>
    public static class PhonemeToMnemonicMapping
    {
        /// <summary>
        /// Dictionary to hold the relation between Phoneme type and string addressable
        /// </summary>
        private static Dictionary<PhonemeType, string> _phonemeInfo = new Dictionary<PhonemeType, string>()
        {
            {PhonemeType.None, ""},
            {PhonemeType.EtIe, "MnemonicsAirplane"},
            {PhonemeType.EtAe, "MnemonicsAardvark"},
            {PhonemeType.EtUe, "MnemonicsYawn"},
            {PhonemeType.EtPe, "MnemonicsAlien"},
            {PhonemeType.EtTe, "MnemonicsCheetah"},
            {PhonemeType.EtEe, "MnemonicsElephant"},
            {PhonemeType.EtTe02, "MnemonicsEagle"},
            {PhonemeType.EtAe03, "MnemonicsEar"},
            {PhonemeType.EtIe02, "MnemonicsEarth"},
            {PhonemeType.EtFe, "MnemonicsFlamingo"},
            {(PhonemeType)34, "MnemonicsIce"},
            {(PhonemeType)36, "MnemonicsFire"},
            {PhonemeType.EtGe, "MnemonicsGong"},
            {PhonemeType.EtKe, "MnemonicsKangaroo"},
            {PhonemeType.EtJe, "MnemonicsJellyfish"},
            {PhonemeType.EtMe, "MnemonicsMonkey"},
            {PhonemeType.EtAe04, "MnemonicsNewt"},
            {PhonemeType.EtOe, "MnemonicsOcean"},
            {PhonemeType.EtOe02, "MnemonicsOarfish"},
            {PhonemeType.EtAe07, "MnemonicsOwl"},
            {PhonemeType.EtRe, "MnemonicsRooster"},
            {PhonemeType.EtSe, "MnemonicsSnake"},
            {PhonemeType.EtUe02, "MnemonicsMoose"},
            {PhonemeType.EtVe, "MnemonicsWorm"},
            {PhonemeType.EtEe02, "MnemonicsUnicorn"},

            {PhonemeType.EtAe06, "MnemonicsOyster"},
            {PhonemeType.EtOe03, "MnemonicsBook"}


        };

        /// <summary>
        /// Method which returns the Mnemonic addressable from a Phoneme type
        /// </summary>
        /// <param name="phoneme"></param>
        /// <returns></returns>
        public static string GetMnemonicsAddressableFromPhonemeType(PhonemeType phoneme)
        {
            // Phonemes with no entry get an empty key, the same as PhonemeType.None, so callers
            // must treat empty as no picture.
            var imageAddressable = "";
            
            // The lookup is done once by checking the key first, so an unmapped phoneme never
            // throws.
            if (_phonemeInfo.ContainsKey(phoneme))
            {
                imageAddressable = _phonemeInfo[phoneme];

            }

            return imageAddressable;
        }
    }
}
