/*
 * Wraps the list of recorded components that rehydration walks in order.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CYDAVIK.TimelineImporter.Data
{
    public class ComponentsData
    {
        [JsonProperty]
        public List<ComponentData> SerializedComponents { get; } = new List<ComponentData>();
    }
}
