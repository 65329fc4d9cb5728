/*
 * Wraps a sound-to-number dictionary. GetPhonemeBlendValue returns 0 for any sound that is not
 * present, so an absent entry and a stored 0 look the same to callers.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Shared.GameData
{
    public class BlendData
    {
        public Dictionary<string, int> BlendValues { get; private set; }

        public BlendData(Dictionary<string, int> blendValues)
        {
            BlendValues = blendValues;
        }

        public int GetPhonemeBlendValue(string sound)
        {
            if (!BlendValues.TryGetValue(sound,out int value))
            {
                return 0;
            }
            return value;
        }
    }
}
