namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    // Represents an event where a game pause occurs.
    public class ActivityPauseEvent : AnalyticsEvent
    {
        /// <summary>
        /// Pairs with ActivityUnpauseEvent, which carries the pause length.
        /// </summary>
        private const string _triggerType = "SystemEvent_ActivityPause";

        public ActivityPauseEvent()
            : base(_triggerType)
        {

        }
    }
}
