/*
 * Records a submitted answer for analytics. The constructor stores whether the answer was correct,
 * the answer, the target value, and the submit type as the name of its enum member. Possible
 * choices are added separately as an extra field.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class SubmitEvent : AnalyticsEvent
    {
        /// <summary>
        /// Some members differ only in case, such as Correct and correct. Each is sent by its exact
        /// name, so they are reported as distinct types.
        /// </summary>
        public enum EventType
        {
            Hint,
            Normal,
            Partial,
            DontKnow,
            ADAPTIVE, Attempt, AutoClick, Correct, Default, FirstAttempt, FirstResponseCorrect, FirstResponseIncorrect,
            FirstTry, Gameplay, Guided, Intervention, MECHANICAL, RetainActivity, SecondAttempt, SecondChanceCorrect,
            TakeAwayLetter, Unguided, Wrong, correct, incorrect, inputMultipleAttempts, inputOneAttempt, wa, wa_last
        }

        private const string _triggerType = "SystemEvent_Submit";
        private const string _possibleChoicesKey = "possible_choices";

        public bool IsCorrect { get; private set; }
        public string SubmitType { get; private set; }

        public object AnswerValue { get; private set; }
        public object TargetValue { get; private set; }

        

        public SubmitEvent(bool isCorrect, EventType submitType, object answerValue, object targetValue) : base(_triggerType)
        {
            IsCorrect = isCorrect;

            // ToString gives the member name, so EventType.DontKnow becomes "DontKnow". A cast
            // value with no matching member gives its number as text.
            SubmitType = submitType.ToString();

            AnswerValue = answerValue;
            TargetValue = targetValue;

        }

        /// <summary>
        /// The array is added under its key as a single field.
        /// </summary>
        public void SetPossibleChoices(object[] possibleChoices)
        {
            AddField(_possibleChoicesKey, possibleChoices);
        }
    }
}
