/*
 * JSON data for a widget variant that adds only a prompt text string to the shared fields.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Data
{
    public class MultipleChoiceTextArtWidgetData : MultipleChoiceWidgetData
    {
        [JsonProperty] 
        public string PromptText { get; private set; }
    }
}
