/*
 * Newtonsoft.Json model of the activity payload. JsonProperty attributes map the JSON keys onto
 * properties whose private setters Json.NET fills during deserialization. The nesting runs from
 * payload to a "RoundData" object holding a "Rounds" array, then to questions, then to word
 * entries with text, image and several audio addresses.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Activities.FrogFeeder.Scripts.Core
{
    public class FrogFeederPayload
    {
        /// <summary>
        /// Shortcut past the wrapper object; it throws NullReferenceException when the "RoundData"
        /// key is absent.
        /// </summary>
        public RoundData[] RoundDatas => Rounds.RoundDatas;
        
        [JsonProperty("RoundData")]
        public Rounds Rounds { get; private set; }
        
        [JsonProperty("ActivityTransitionDefinitions")]
        public JToken ActivityTransitionDefinitions { get; private set; }
        
        [JsonProperty("activity_id")]
        public long ActivityId { get; private set; }
        [JsonProperty("mode")]
        public string Mode { get; private set; }
        [JsonProperty("module_id")]
        public long ModuleId { get; private set; }
        [JsonProperty("node_id")]
        public long NodeId { get; private set; }
        [JsonProperty("adaptive_info")]
        public AdaptiveInfo AdaptiveInfo { get; private set; }
    }

    public class Rounds
    {
        [JsonProperty("Rounds")]
        public RoundData[] RoundDatas { get; private set; }
    }
    
    public class RoundData 
    {
        [JsonProperty("round_id")]
        public string RoundId { get; private set; }
        /// <summary>
        /// A non-null value marks a video round for FrogFeederData and the core model; a missing
        /// key or JSON null makes it a normal round.
        /// </summary>
        [JsonProperty("video")]
        public string VideoUrl { get; private set; }
        [JsonProperty("questions")]
        public QuestionData[] Questions { get; private set; }
    }

    public class QuestionData
    {
        [JsonProperty("instruction_vo")]
        public string InstructionVoAddress { get; private set; }
        [JsonProperty("unselected_inactivity_feedback_vo")]
        public string UnselectedInactivityVoAddress { get; private set; }
        [JsonProperty("selected_inactivity_feedback_vo")]
        public string SelectedInactivityVoAddress { get; private set; }
        /// <summary>
        /// Read from "matching_words"; the core model's matching highlight uses the first two
        /// entries.
        /// </summary>
        [JsonProperty("matching_words")]
        public WordData[] PromptWords { get; private set; }
        /// <summary>
        /// The core model treats only the first entry as the correct answer.
        /// </summary>
        [JsonProperty("target_words")]
        public WordData[] TargetWords { get; private set; }
        [JsonProperty("distractors")]
        public WordData[] DistractorWords { get; private set; }
        [JsonProperty("correct_answer_feedback_vo")]
        public string CorrectAnswerVoAddress { get; private set; }
        [JsonProperty("final_wrong_answer_feedback_vo")]
        public string FinalWrongAnswerVoAddress { get; private set; }
        /// <summary>
        /// One entry is read per wrong attempt, at index attempt minus one.
        /// </summary>
        [JsonProperty("wrong_answer_feedbacks")]
        public WrongAnswerFeedback[] WrongAnswerFeedbacks { get; private set; }
    }

    public class WordData
    {
        [JsonProperty("text")]
        public string Word { get; private set; }
        [JsonProperty("image")]
        public string ImageAddress { get; private set; }
        [JsonProperty("audio")]
        public string VoAddress { get; private set; }
        [JsonProperty("alt_audio")]
        public string AltVoAddress { get; private set; }
        /// <summary>
        /// Collected for preload only from distractor words, and played when a distractor is chosen
        /// wrongly.
        /// </summary>
        [JsonProperty("waf_main_audio")]
        public string WafVoAddress { get; private set; }
    }

    public class WrongAnswerFeedback
    {
        [JsonProperty("waf_type")]
        public string WafType { get; private set; }
    }

    public class AdaptiveInfo
    {
        [JsonProperty("events_processed")]
        public int EventsProcessed { get; private set; }
        [JsonProperty("node_map")]
        public string NodeMap { get; private set; }
    }
}
