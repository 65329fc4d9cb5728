/*
 * Analytics event for a submit in the identify activity, sent under a fixed trigger type. It
 * carries only correctness and the submit kind, stored as the enum member's name.
 */
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    internal class IdentifySubmitEvent : AnalyticsEvent
    {
        private const string _triggerType = "SystemEvent_IdentifySubmit";
        public bool IsCorrect { get; private set; }
        public string SubmitType { get; private set; }

        public IdentifySubmitEvent(bool isCorrect, SubmitEvent.EventType submitType) : base(_triggerType)
        {
            IsCorrect = isCorrect;
            SubmitType = submitType.ToString();
        }
    }
}
