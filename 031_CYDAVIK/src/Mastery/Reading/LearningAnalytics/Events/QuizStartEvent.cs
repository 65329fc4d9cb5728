namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    // Represents an event at the beginning of a quiz unit.
    public class QuizStartEvent : AnalyticsUnitEvent
    {
        private const string _triggerType = "UnitStart_Quiz";

        /// <summary>
        /// Sequence index is always 0, like QuizEndEvent.
        /// </summary>
        public QuizStartEvent(string unitName, string unitUuid)
            : base(_triggerType, unitName, unitUuid)
        {

        }
    }
}
