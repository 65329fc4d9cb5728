/*
 * Trigger names for correct-answer feedback and three wrong-answer feedback steps, kept as consts
 * so every caller uses one spelling.
 */
namespace CYDAVIK.WordLayouts.Globals
{
    public static class WordLayoutRoundControllerTriggers
    {
        public const string CorrectAnswerFeedbackTriggerName = "CorrectAnswerFeedback";
        public const string WrongAnswerFeedbackOneTriggerName = "WrongAnswerFeedbackOne";
        public const string WrongAnswerFeedbackTwoTriggerName = "WrongAnswerFeedbackTwo";
        public const string WrongAnswerFeedbackThreeTriggerName = "WrongAnswerFeedbackThree";
    }
}
