namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    // Represents an event at the end of a question unit.
    public class QuestionEndEvent : AnalyticsUnitEvent
    {
        private const string _triggerType = "UnitEnd_Question";

        // Duration of that question
        public long Duration { get; set; }

        /// <summary>
        /// The duration is settable after construction, unlike the start-side fields.
        /// </summary>
        public QuestionEndEvent(long duration, string unitName, string unitUuid, int unitSequenceIndex)
            : base(_triggerType, unitName, unitUuid, unitSequenceIndex)
        {
            Duration = duration;
        }
    }
}
