/*
 * Trigger names the round controller passes to WorkspaceController.TriggerEvent: one for a correct
 * answer, and three for wrong answers that are picked by retry count.
 */
namespace CYDAVIK.TemplatesMultipleChoiceReading.Globals
{
    public static class MultipleChoiceRoundControllerTriggers
    {
        public const string CorrectAnswerFeedbackTriggerName = "CorrectAnswerFeedback";
        public const string WrongAnswerFeedbackOneTriggerName = "WrongAnswerFeedbackOne";
        public const string WrongAnswerFeedbackTwoTriggerName = "WrongAnswerFeedbackTwo";
        public const string WrongAnswerFeedbackThreeTriggerName = "WrongAnswerFeedbackThree";
    }
}
