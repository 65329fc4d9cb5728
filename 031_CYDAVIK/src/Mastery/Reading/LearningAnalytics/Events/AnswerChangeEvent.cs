/*
 * Records an answer change under trigger "SystemEvent_AnswerChange": the kind of change, the
 * selected value and the answer value, with optional dropzone fields stored in OptionalParams.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class AnswerChangeEvent : AnalyticsEvent
    {
        private const string _triggerType = "SystemEvent_AnswerChange";

        private const string _answerDropzoneKey = "answer_dropzone";
        private const string _answerDropzoneValueKey = "answer_dropzone_value";

        /// <summary>
        /// ADD, MOVE and NONE are aliases with the same values as Add, Move and None; because the
        /// constructor upper-cases the name, either spelling reports the same text.
        /// </summary>
        public enum EventType
        {
            None,
            Add,
            Remove,
            Move,
            AutoRemove,
            Discard,
            ADD = Add, MOVE = Move, NONE = None,
            Automatic, ChangeBack, Delete, DownTargetToDownTarget, DownToUpTarget, InDropTarget, Insert, MoveBlurt,
            NotInDropTarget, PinballPayload, RemovedSelection, Replace, RoundOver, Swap, USER, UnorderedAdd,
            UnorderedRemove, UpToDownTarget
        }

        [JsonProperty("actionevent_name")]
        public string ActionEventName { get; private set; }
        
        public object SelectedValue { get; private set; }
        public object AnswerValue { get; private set; }

        public AnswerChangeEvent(EventType actionEvent, object selectedValue, object answerValue)
            : base(_triggerType)
        {
            // Example: EventType.DownToUpTarget becomes "DOWNTOUPTARGET".
            ActionEventName = actionEvent.ToString().ToUpper();
            SelectedValue = selectedValue;
            AnswerValue = answerValue;
        }

        /// <summary>
        /// Returns this so it can be chained after construction; SetAnswerDropzoneValue returns
        /// void, so it can only end such a chain.
        /// </summary>
        public AnswerChangeEvent SetAnswerDropzone(string answerDropzone)
        {
            this.AddField(_answerDropzoneKey, answerDropzone);
            return this;
        }

        public void SetAnswerDropzoneValue<T>(T answerDropzoneValue)
        {
            this.AddField(_answerDropzoneValueKey, answerDropzoneValue);
        }
    }
}
