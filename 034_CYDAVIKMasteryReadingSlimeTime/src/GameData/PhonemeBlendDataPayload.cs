/*
 * Wraps a map from sound string to integer blend value; GameDataService returns 0 for sounds not
 * in it.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameData
{
    internal class PhonemeBlendDataPayload
    {
        public Dictionary<string, int> BlendValues { get; private set; }

        public PhonemeBlendDataPayload(Dictionary<string, int> blendValues)
        {
            BlendValues = blendValues;
        }
    }
}
