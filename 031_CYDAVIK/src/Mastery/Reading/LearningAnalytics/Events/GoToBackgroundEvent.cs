/*
 * Marks the app losing focus; it carries only the trigger "SystemEvent_GoToBackground".
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class GoToBackgroundEvent : AnalyticsEvent
    {
        private const string _triggerType = "SystemEvent_GoToBackground";

        public GoToBackgroundEvent()
            : base(_triggerType)
        {
        }
    }
}
