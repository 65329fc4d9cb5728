/*
 * Records one Unity component so it can be rebuilt later. It keeps the component's
 * assembly-qualified type name, its hierarchy path below the root, and its fields as JsonUtility
 * JSON parsed into a Newtonsoft JToken. Private setters and the private constructor let Newtonsoft
 * fill instances when reading, and ToString writes the whole record as JSON.
 */
using CYDAVIK.TimelineImporter.Extensions.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace CYDAVIK.TimelineImporter.Data
{
    public class ComponentData
    {
        [JsonProperty]
        public string Type { get; private set; }

        [JsonProperty]
        public string Path { get; private set; }

        [JsonProperty]
        public JToken Data { get; private set; }

        [JsonConstructor]
        private ComponentData()
        {

        }

        public ComponentData(Component component)
        {
            Type = component.GetType().AssemblyQualifiedName;
            Path = component.gameObject.GetGameObjectPath();
            Data = JsonConvert.DeserializeObject<JToken>(JsonUtility.ToJson(component));
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
