namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    // Represents an event at the beginning of a question
    public class QuestionStartEvent : AnalyticsUnitEvent
    {
        private const string _triggerType = "UnitStart_Question";

        /// <summary>
        /// Carries the question's sequence index, so each question in a round is told apart.
        /// </summary>
        public QuestionStartEvent(string unitName, string unitUuid, int unitSequenceIndex)
            : base(_triggerType, unitName, unitUuid, unitSequenceIndex)
        {
        }
    }
}
