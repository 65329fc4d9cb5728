/*
 * JSON data for a widget variant that adds a prompt image key and a third-wrong-answer timeline
 * key to the shared multiple-choice fields.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Data
{
    public class MultipleChoiceArtTextWidgetData : MultipleChoiceWidgetData
    {
        [JsonProperty]
        public string PromptImageKey { get; private set; }
        
        [JsonProperty]
        public string WrongAnswerFeedbackThreeTimelineAddressableKey { get; private set; }
    }
}
