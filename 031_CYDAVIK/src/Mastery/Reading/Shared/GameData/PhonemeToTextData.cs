/*
 * Wraps a phoneme-to-text dictionary. GetTextFromPhoneme returns null for an unknown phoneme, so
 * callers must check for null. The constructor keeps the caller's dictionary instance, so later
 * changes to it are seen here.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Shared.GameData
{
    public class PhonemeToTextData
    {
        public Dictionary<string, string> PhonemeToTextDict { get; private set; }

        public PhonemeToTextData(Dictionary<string, string> phonemeToTextDict)
        {
            PhonemeToTextDict = phonemeToTextDict;
        }

        public string GetTextFromPhoneme(string phoneme)
        {
            if (!PhonemeToTextDict.TryGetValue(phoneme,out string result))
            {
                return null;
            }
            return result;
        }
    }
}
