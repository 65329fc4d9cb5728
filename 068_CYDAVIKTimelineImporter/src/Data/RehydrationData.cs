/*
 * Bundles component data and signal-track data into one JSON document. The parameterless
 * constructor starts both as empty containers, while the second constructor stores whatever it is
 * given, including null.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TimelineImporter.Data
{
    public class RehydrationData
    {
        [JsonProperty]
        public ComponentsData ComponentsData { get; private set; } = new ComponentsData();
        [JsonProperty]
        public SignalTrackDatas SignalTrackDatas { get;private set; } = new SignalTrackDatas();
        
        [JsonConstructor]
        public RehydrationData()
        {
            
        }
        
        public RehydrationData(ComponentsData componentsData, SignalTrackDatas signalTrackDatas)
        {
            ComponentsData  = componentsData;
            SignalTrackDatas = signalTrackDatas;
        }
    }
}
