/*
 * Holds four narrator voice-over keys fixed at construction. All parameters are strings taken by
 * position, so a swapped argument still compiles and silently maps the wrong key.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.VoKeys
{
    internal class NarratorVoKeys
    {
        public string WordFormat { get; private set; }
        public string WordSegmentedFormat { get; private set; }
        public string WordEmphasizedFormat { get; private set; }
        public string PhonemeFormat { get; private set; }

        public NarratorVoKeys(string wordFormat, string wordSegmentedFormat, string wordEmphasizedFormat, string phonemeFormat)
        {
            WordFormat = wordFormat;
            WordSegmentedFormat = wordSegmentedFormat;
            WordEmphasizedFormat = wordEmphasizedFormat;
            PhonemeFormat = phonemeFormat;
        }
    }
}
