/*
 * Holds one round as read from JSON. The feedback arrays stay private and are exposed only through
 * their first element.
 */
namespace CYDAVIK.TemplatesRuntimeData.API.Data
{
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class TemplateRoundData
    {
        /// <summary>
        /// A bare JsonProperty uses the C# property name as the JSON key.
        /// </summary>
        [JsonProperty]
        public string RoundControllerType { get; private set; }

        
        [JsonProperty]
        [System.Obsolete("Use PI_ID instead")]
        public string LO_ID { get; private set; }

        [JsonProperty]
        public string PI_ID { get; private set; }

        

        [JsonProperty]
        public string PromptAudio { get; private set; }

        [JsonProperty("content_value")]
        public string ContentValue { get; private set; }

        /// <summary>
        /// Widgets is the only member with a public setter, so callers can replace it after
        /// loading.
        /// </summary>
        [JsonProperty("Widgets")]
        public JToken[] Widgets { get; set; }

        [JsonProperty("WrongAnswerFeedback")]
        private JToken[] _wafDatas { get; set; }

        [JsonProperty("CorrectAnswerFeedback")]
        private JToken[] _cafDatas { get; set; }
        
        /// <summary>
        /// Returns null when the array is missing or empty; with two entries, only the first is
        /// returned.
        /// </summary>
        public JToken WAFData
        {
            get
            {
                if (_wafDatas == null || _wafDatas.Length == 0)
                    return null;

                return _wafDatas[0];
            }
        }

        public JToken CafData => _cafDatas?.FirstOrDefault();

        [JsonProperty("ReactiveGameProp")]
        public JToken ReactiveGamePropData { get; private set; }

        [JsonProperty] public JToken RoundControllerData { get; private set; }

        /// <summary>
        /// Stays -1 when the JSON omits the field, which makes TemplateRuntimeData fall back to the
        /// current Round when it builds the label.
        /// </summary>
        [JsonProperty]public int OriginalRoundIndex { get; private set; } = -1;
    }
}
