/*
 * Describes one signal marker: its time on the timeline and the addressable key of the signal
 * asset loaded for it.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TimelineImporter.Data
{
    public class SignalData
    {
        [JsonProperty]
        public double Time { get; private set; }

        [JsonProperty]
        public string AddressableKey { get; private set; }

        [JsonConstructor]
        private SignalData()
        {

        }

        public SignalData(double time, string addressableKey)
        {
            Time = time;
            AddressableKey = addressableKey;
        }
    }
}
