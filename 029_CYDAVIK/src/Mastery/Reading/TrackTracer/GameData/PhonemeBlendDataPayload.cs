using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameData
{
    /// <summary>
    /// Blend values keyed by sound.
    /// </summary>
    internal class PhonemeBlendDataPayload
    {
        public Dictionary<string, int> BlendValues { get; set; }
    }
}
