/*
 * Marks the app regaining focus; LogFocus passes the milliseconds that have passed since it last
 * recorded a focus loss.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class ResumeFromBackgroundEvent : AnalyticsEvent
    {
        private const string _triggerType = "SystemEvent_ResumeFromBackground";

        // Duration spent in the background
        public long Duration { get; private set; }

        public ResumeFromBackgroundEvent(long duration)
            : base(_triggerType)
        {
            Duration = duration;
        }
    }
}
