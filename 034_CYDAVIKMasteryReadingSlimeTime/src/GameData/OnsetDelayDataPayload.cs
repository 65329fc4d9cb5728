/*
 * Wraps a map from sound string to onset delay, which GameDataService reads with a 0.7 fallback
 * for missing sounds.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.SlimeTime.GameData
{
    internal class OnsetDelayDataPayload
    {
        public Dictionary<string, float> DelayValues { get; private set; }

        public OnsetDelayDataPayload(Dictionary<string, float> delayValues)
        {
            DelayValues = delayValues;
        }
    }
}
