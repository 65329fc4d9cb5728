/*
 * Holds five blurt voice-over keys, set once by the constructor and read-only afterwards. The
 * three format keys are stored as given; no substitution happens here, so callers do any
 * formatting.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.VoKeys
{
    internal class BlurtVoKeys
    {
        public string PhonemeFormat { get; private set; }
        public string WordFormat { get; private set; }
        public string ElongatedWordFormat { get; private set; }
        public string EmoteOh { get; private set; }
        public string ChorusHuh { get; private set; }

        public BlurtVoKeys(string phonemeFormat, string wordFormat, string elongatedWordFormat, string emoteOh, string chorusHuh)
        {
            PhonemeFormat = phonemeFormat;
            WordFormat = wordFormat;
            ElongatedWordFormat = elongatedWordFormat;
            EmoteOh = emoteOh;
            ChorusHuh = chorusHuh;
        }
    }
}
