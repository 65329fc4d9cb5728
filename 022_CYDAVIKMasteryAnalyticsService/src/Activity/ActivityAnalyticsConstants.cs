/*
 * Holds the string values for launch context, round type, feedback type and cancel reason. The
 * activity service uses the recommendation-list launch context when a start call passes a null
 * context.
 */
namespace CYDAVIK.MasteryAnalyticsService.Activity
{
    public static class ActivityAnalyticsConstants
    {
        public const string LaunchContextRecommendationList = "recommendation_list";
        public const string LaunchContextResultsScreen = "results_screen";
        
        public const string RoundTypeTutorial = "tutorial";
        public const string RoundTypePractice = "practice";
        public const string RoundTypeReview = "review";
        
        public const string CorrectAnswerFeedbackType = "correct_answer_feedback";
        public const string HintFeedbackType = "hint";
        
        public const string PlayerQuitCancelReason = "playerQuit";
    }
}
