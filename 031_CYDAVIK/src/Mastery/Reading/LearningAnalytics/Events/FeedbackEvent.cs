/*
 * Records feedback under trigger "SystemEvent_Feedback"; AddAnalyticsEvent treats FeedbackLevel as
 * a one-based hint number and stores it as the round's hint count.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class FeedbackEvent : AnalyticsEvent
    {
        private const string _triggerType = "SystemEvent_Feedback";

        public string FeedbackName { get; private set; }
        public int FeedbackLevel { get; private set; }

        public FeedbackEvent(string feedbackName, int feedbackLevel)
            : base(_triggerType)
        {
            FeedbackName = feedbackName;
            FeedbackLevel = feedbackLevel;
        }
    }
}
