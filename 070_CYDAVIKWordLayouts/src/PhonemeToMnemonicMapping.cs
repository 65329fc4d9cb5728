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
            {PhonemeType.air, "MnemonicsAirplane"},
            {PhonemeType.ar, "MnemonicsAardvark"},
            {PhonemeType.aw, "MnemonicsYawn"},
            {PhonemeType.ay, "MnemonicsAlien"},
            {PhonemeType.ch, "MnemonicsCheetah"},
            {PhonemeType.e, "MnemonicsElephant"},
            {PhonemeType.ee, "MnemonicsEagle"},
            {PhonemeType.ear, "MnemonicsEar"},
            {PhonemeType.er, "MnemonicsEarth"},
            {PhonemeType.f, "MnemonicsFlamingo"},
            {PhonemeType.ie, "MnemonicsIce"},
            {PhonemeType.ire, "MnemonicsFire"},
            {PhonemeType.ng, "MnemonicsGong"},
            {PhonemeType.k, "MnemonicsKangaroo"},
            {PhonemeType.j, "MnemonicsJellyfish"},
            {PhonemeType.m, "MnemonicsMonkey"},
            {PhonemeType.ue, "MnemonicsNewt"},
            {PhonemeType.oh, "MnemonicsOcean"},
            {PhonemeType.or, "MnemonicsOarfish"},
            {PhonemeType.ow, "MnemonicsOwl"},
            {PhonemeType.r, "MnemonicsRooster"},
            {PhonemeType.s, "MnemonicsSnake"},
            {PhonemeType.oo, "MnemonicsMoose"},
            {PhonemeType.w, "MnemonicsWorm"},
            {PhonemeType.yue, "MnemonicsUnicorn"},

            {PhonemeType.oi, "MnemonicsOyster"},
            {PhonemeType.u, "MnemonicsBook"}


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
