namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    // Represents an event at the end of a quiz unit.
    public class QuizEndEvent : AnalyticsUnitEvent
    {
        private const string _triggerType = "UnitEnd_Quiz";

        /// <summary>
        /// Sequence index is always 0.
        /// </summary>
        public QuizEndEvent(string unitName, string unitUuid)
            : base(_triggerType, unitName, unitUuid)
        {

        }
    }
}
