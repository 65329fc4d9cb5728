namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    // Represents an event where a game unpause occurs.
    public class ActivityUnpauseEvent : AnalyticsEvent
    {
        private const string _triggerType = "SystemEvent_ActivityUnpause";

        // Duration of that game pause
        public float Duration { get; private set; }

        /// <summary>
        /// Given in milliseconds from a long, but stored as a float.
        /// </summary>
        public ActivityUnpauseEvent(float duration)
            : base(_triggerType)
        {
            Duration = duration;
        }
    }
}
