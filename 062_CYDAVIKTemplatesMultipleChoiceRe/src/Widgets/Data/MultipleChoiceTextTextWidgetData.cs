/*
 * JSON data for a widget variant that adds prompt text plus separate highlight strings for the
 * prompt and the hint, all set only by deserialization.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Data
{
    public class MultipleChoiceTextTextWidgetData : MultipleChoiceWidgetData
    {
        [JsonProperty]
        public string PromptText { get; private set; }
        [JsonProperty]
        public string PromptTextHighlight { get; private set; }
        [JsonProperty]
        public string HintTextHighlight { get; private set; }
    }
}
