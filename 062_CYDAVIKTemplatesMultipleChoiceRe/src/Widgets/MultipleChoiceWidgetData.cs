/*
 * Base fields shared by every multiple-choice widget variant, filled from JSON through Newtonsoft
 * with private setters. ManipulativeType picks the item controller and the generic voice-overs in
 * MultipleChoiceWidgetController, CorrectAnswer is matched against each option's AnswerValue, and
 * the audio keys feed the feedback steps, where empty keys are skipped.
 */
using System.Collections.Generic;
using CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates;
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.MultipleChoiceTextSelectWorkspaceDatas;
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets
{
    public abstract class MultipleChoiceWidgetData
    {
        [JsonProperty]
        public ManipulativeType ManipulativeType { get; private set; }

        [JsonProperty]
        public ManipulativeSpawnOrder ManipulativeSpawnOrder { get; private set; }
        
        [JsonProperty]
        public string CorrectAnswer { get; private set; }

        [JsonProperty]
        public string WrongAnswerFeedbackOneAudioAddressableKey { get; private set; }
        
        [JsonProperty]
        public string WrongAnswerFeedbackTwoAudioAddressableKey { get; private set; }

        
        [JsonProperty]
        public string WrongAnswerFeedbackThreeAudioAddressableKey { get; private set; }
        
        [JsonProperty]
        public string CorrectAnswerFeedbackAudioAddressableKey { get; private set; }
        
        /// <summary>
        /// Its count picks the layout and the retry limit, and each entry becomes one item.
        /// </summary>
        [JsonProperty]
        public List<MultipleChoiceOption> MultipleChoiceOptions { get; private set; }
    }
}
