/*
 * Holds one text-select question as read from JSON: the correct answer, the distractors as a
 * single string, a tile colour, and audio keys for correct, second-wrong and third-wrong feedback.
 * Setters are private, so Newtonsoft fills them through JsonProperty and other code can only read
 * them.
 */
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.Reading.TilesService.Data;
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.MultipleChoiceTextSelectWorkspaceDatas
{
    public class MultipleChoiceTextSelectData
    {
        [JsonProperty]
        public string CorrectAnswer { get; private set; }
            
        [JsonProperty]
        public string Distractors { get; private set; }
            
        [JsonProperty]
        public TileMaterialColor TileColor { get; private set; }
            
        [JsonProperty]
        public string CorrectAnswerFeedbackAudioAddressableKey { get; private set;  }
            
        [JsonProperty]
        public string WrongAnswerFeedbackTwoAudioAddressableKey { get; private set; }

        [JsonProperty]
        public string WrongAnswerFeedbackThreeAudioAddressableKey { get; private set; }
    }
}
