/*
 * Wraps a table from sound to integer that GameDataService reads through GetPhonemeBlendValue. The
 * dictionary is stored as given.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameData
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
