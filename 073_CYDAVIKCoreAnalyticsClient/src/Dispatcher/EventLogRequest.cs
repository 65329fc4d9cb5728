/*
 * Wire shape of an event upload, serialized by Newtonsoft.Json under snake_case names. The top
 * level holds source, source_version, device_id and an events array whose items carry type, data,
 * client_context and timestamp.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Client.Dispatcher
{
    public struct EventLogRequest
    {
        [JsonProperty("source")]
        public string Source;
        
        [JsonProperty("source_version")]
        public string SourceVersion;

        [JsonProperty("device_id")]
        public string DeviceId;

        [JsonProperty("events")]
        public List<Event> Events;

        public struct Event
        {
            [JsonProperty("type")]
            public string Type;
            
            /// <summary>
            /// Holds the boxed event struct, so its public members become the data object.
            /// </summary>
            [JsonProperty("data")]
            public object Data;

            [JsonProperty("client_context")]
            public Dictionary<string, object> ClientContext;

            [JsonProperty("timestamp")]
            public long Timestamp;
        }
    }
}
