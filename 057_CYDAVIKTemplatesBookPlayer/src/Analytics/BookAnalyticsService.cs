using CYDAVIK.Core.Analytics.Client;
using CYDAVIK.Core.Analytics.Events.Mastery.Activity;
using CYDAVIK.MasteryAnalyticsService.Activity;
using CYDAVIK.MasteryAnalyticsService.Video;
using Newtonsoft.Json.Linq;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer.Analytics
{
    /// <summary>
    /// Wraps the activity, video and page analytics, and keeps the round and question counters
    /// between calls.
    /// </summary>
    internal class BookAnalyticsService
    {
        const string _launchContext = "recommendation_list";

        IMasteryActivityAnalyticsService _activityAnalytics;
        IVideoAnalyticsService _videoAnalytics;
        AnalyticsClient _analyticsClient;
        /// <summary>
        /// Both counters start at 0. A round's index is the value before the increment, so the
        /// first round reports 0.
        /// </summary>
        int _roundIndexTrackerForAnalytics;
        int _questionIndexTrackerForAnalytics;

        [Inject]
        void InjectDependencies(IMasteryActivityAnalyticsService activityAnalytics,
                                IVideoAnalyticsService videoAnalytics,
                                AnalyticsClient analyticsClient)
        {
            _activityAnalytics = activityAnalytics;
            _videoAnalytics = videoAnalytics;
            _analyticsClient = analyticsClient;
        }

        /// <summary>Dispatches the activity start analytic.</summary>
        /// <param name="cid">The cid of the activity.</param>
        /// <param name="mode">The launch mode of the activity (launch, review, etc.).</param>
        /// <param name="moduleId">The module id of the activity.</param>
        /// <param name="nodeId">The node id of the activity.</param>
        public void StartActivity(string cid, string mode, string moduleId, string nodeId)
        {
            _activityAnalytics.DispatchActivityStartAnalyticsEvent(cid, mode, moduleId, nodeId, _launchContext);
        }

        /// <summary>Dispatches the activity end analytic.</summary>
        public void EndActivity()
        {
            _activityAnalytics.DispatchActivityCompleteAnalyticsEvent();

            // reset local tracking indexes
            _roundIndexTrackerForAnalytics = _questionIndexTrackerForAnalytics = 0;
        }

        /// <summary>Dispatches the round start analytic.</summary>
        public void StartRound()
        {
            _activityAnalytics.DispatchRoundStartAnalyticsEvent(_roundIndexTrackerForAnalytics);
            _roundIndexTrackerForAnalytics++;
            // Question numbering restarts in each round.
            _questionIndexTrackerForAnalytics = 0;
        }

        /// <summary>Dispatches the round end analytic.</summary>
        public void EndRound()
        {
            _activityAnalytics.DispatchRoundEndAnalyticsEvent();
            _questionIndexTrackerForAnalytics = 0;
        }

        /// <summary>Dispatches the quiz start analytic.</summary>
        /// <param name="quizName">The quiz name. Used to track multiple unique quizzes within the same read activity.</param>
        public void StartQuiz(string quizName)
        {
            // A quiz named "end" is reported as "book_quiz_end".
            var quizId = $"book_quiz_{quizName}";
            _activityAnalytics.DispatchQuestionStartAnalyticsEvent(_questionIndexTrackerForAnalytics, quizId, "", "", "", System.Array.Empty<string>());
            _questionIndexTrackerForAnalytics++;
        }

        /// <summary>Dispatches the score for a quiz.</summary>
        /// <param name="score">The score to send.</param>
        public void ScoreQuiz(int score, int attemptIndex)
        {
            // attemptIndex is passed in two positions, and the third argument is always "".
            _activityAnalytics.DispatchActivityScoringAnalyticsEvent(attemptIndex, score, "", attemptIndex);
        }

        /// <summary>Dispatches the quiz end analytic.</summary>
        public void EndQuiz()
        {
            _activityAnalytics.DispatchQuestionEndAnalyticsEvent();
        }

        /// <summary>Dispatches the event that indicates the activity was unfinished.</summary>
        public void CancelActivity()
        {
            _activityAnalytics.DispatchActivityCancelAnalyticsEvent("playerQuit");
        }

        public void PageTurnStart(int page)
        {
            // GetActivityData is called twice, so both values assume the activity data is not
            // replaced between the calls.
            var activityId = _activityAnalytics.GetActivityData().Id;
            var instanceId = _activityAnalytics.GetActivityData().InstanceIdGenerator.ActivityInstanceId;

            var activityPageStartEvent = new ActivityPageStartEvent
            {
                Id = activityId,
                InstanceId = instanceId,
                PageNumber = page,
            };
            _analyticsClient.LogEvent(activityPageStartEvent);
        }

        public void PageTurnEnd(int page)
        {
            var activityId = _activityAnalytics.GetActivityData().Id;
            var instanceId = _activityAnalytics.GetActivityData().InstanceIdGenerator.ActivityInstanceId;

            var activityPageEndEvent = new ActivityPageEndEvent
            {
                Id = activityId,
                InstanceId = instanceId,
                PageNumber = page,
            };
            _analyticsClient.LogEvent(activityPageEndEvent);
        }

        /// <summary>Dispatches the video start event</summary>
        /// <param name="videoName">videoPath</param>
        public void VideoStart(string videoId, string videoName, string videoUrl, int videoDuration = 0)
        {
            _videoAnalytics.DispatchVideoStartAnalyticsEvent(videoId, videoName, videoUrl, videoDuration);
        }

        /// <summary>Dispatches the video complete event</summary>
        public void VideoComplete()
        {
            _videoAnalytics.DispatchVideoCompleteEvent();
        }

        /// <summary>Dispatches the video cancel event</summary>
        public void VideoCancel(int videoPosition = 0)
        {
            _videoAnalytics.DispatchVideoCancelEvent(videoPosition, "player_skip");
        }
    }
}
