namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class InactivityPromptEvent : AnalyticsEvent
    {
        private const string _triggerType = "SystemEvent_InactivityPrompt";

        public string PromptName { get; private set; }
        // This is the idle time that triggered the inactivity prompt (in ms)
        public long IdleTimeDuration { get; private set; }

        public InactivityPromptEvent(string promptName, long idleTimeDuration)
            : base(_triggerType)
        {
            PromptName = promptName;
            IdleTimeDuration = idleTimeDuration;
        }
    }
}
