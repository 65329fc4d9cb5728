/*
 * Holds the signal markers that are written onto every signal track.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CYDAVIK.TimelineImporter.Data
{
    public class SignalTrackDatas
    {
        [JsonProperty]
        public List<SignalData> Signals { get; private set; } = new List<SignalData>();
    }
}
