/*
 * Declares a contract for analytics events that follow a learner through an activity and its
 * nested rounds and questions, along with scoring, feedback, hint, cancel and recommendation
 * events. The complete, round-end and question-end methods take no arguments, so any details they
 * report must come from state the implementation keeps after the matching start call. The getters
 * below expose that kept activity and round data and the instance id generator, and
 * ClearActivityData resets the activity data.
 */
using Newtonsoft.Json.Linq;

namespace CYDAVIK.MasteryAnalyticsService.Activity {
using CYDAVIK.MasteryAnalyticsService.Application;
using CYDAVIK.MasteryAnalyticsService.Video;

/// <summary>
/// Parameters with defaults can be left out by callers: lessonId, adaptiveProcessData, roundType
/// and roundName. An omitted roundType is passed as "review".
/// </summary>
public interface IMasteryActivityAnalyticsService {

    // ACTIVITY START
    void DispatchActivityStartAnalyticsEvent(
        string id,
        string mode,
        string moduleId,
        string nodeId,
        string launchContext,
        string lessonId = "",
        JObject? adaptiveProcessData = null
    );

    // ACTIVITY COMPLETE
    void DispatchActivityCompleteAnalyticsEvent();

    // RECOMMENDATION
    void DispatchActivityRecommendationAnalyticsEvent(
        string[] receivedCids,
        string[] displayedCids,
        string adaptiveVersion,
        string ftueStatusType
    );

    // ACTIVITY SCORING
    void DispatchActivityScoringAnalyticsEvent(
        int attemptIndex,
        int score,
        string contentValue,
        int hints
    );

    // ACTIVITY CANCEL
    void DispatchActivityCancelAnalyticsEvent(string cancelReason);

    // ROUND START
    void DispatchRoundStartAnalyticsEvent(
        int roundIndex,
        string roundType = "review",
        string roundName = ""
    );
    // ROUND END
    void DispatchRoundEndAnalyticsEvent();

    // QUESTION START
    void DispatchQuestionStartAnalyticsEvent(
        int questionIndex,
        string questionName,
        string questionType,
        string mode,
        string target,
        string[] distractors
    );

    // QUESTION END
    void DispatchQuestionEndAnalyticsEvent();

    // FEEDBACK
    void DispatchFeedbackAnalyticsEvent(
        int feedbackIndex,
        string feedbackType
    );

    // HINT
    void DispatchHintAnalyticsEvent(
        int hintIndex,
        string hintType
    );

    /// <summary>
    /// Returns the activity-level state the implementation keeps, which the argument-free events
    /// depend on.
    /// </summary>
    PersistentActivityData GetActivityData();

    /// <summary>
    /// Returns the round-level state kept between a round start and its round end.
    /// </summary>
    PersistentRoundData GetRoundData();

    /// <summary>
    /// Exposes the generator the implementation uses for instance ids, so callers can read or share
    /// the same ids.
    /// </summary>
    InstanceIdGenerator GetInstanceIdGenerator();

    /// <summary>
    /// Discards the kept activity data. Events that have no arguments of their own have nothing
    /// left to report after this call.
    /// </summary>
    void ClearActivityData();

}

}
