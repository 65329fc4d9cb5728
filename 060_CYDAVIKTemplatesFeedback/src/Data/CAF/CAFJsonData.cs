/*
 * Deserializes the 'caf1' array through a custom converter into typed correct-answer feedback
 * items.
 */
using System.Linq;
using CYDAVIK.TemplatesFeedback.Utilities.JsonConverters;
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesFeedback.Data.CAF
{
    public class CAFData
    {
        [JsonProperty("caf1")]
        [JsonConverter(typeof(CAFDataJsonConverter))] 
        public CAFItem[] _caf1 { get; set; }

        /// <summary>
        /// Yields null when the array is missing or empty.
        /// </summary>
        [JsonIgnore]
        public CAFItem CAF1 => _caf1?.FirstOrDefault();
    }

    public abstract class CAFItem
    {
        public abstract CAFType Type { get; }
    }
}
