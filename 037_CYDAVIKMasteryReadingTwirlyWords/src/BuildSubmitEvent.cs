/*
 * Analytics event for a submit in the build activity, sent under a fixed trigger type. It records
 * correctness, the submit kind as the enum member's name, and the given and expected answers as
 * untyped objects.
 */
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    internal class BuildSubmitEvent : AnalyticsEvent
    {
        private const string _triggerType = "SystemEvent_BuildSubmit";
        public bool IsCorrect { get; private set; }
        public string SubmitType { get; private set; }
        public object AnswerValue { get; private set; }
        public object TargetValue { get; private set; }

        public BuildSubmitEvent(bool isCorrect, SubmitEvent.EventType submitType, object answerValue, object targetValue) : base(_triggerType)
        {
            IsCorrect = isCorrect;
            SubmitType = submitType.ToString();
            AnswerValue = answerValue;
            TargetValue = targetValue;
        }
    }
}
