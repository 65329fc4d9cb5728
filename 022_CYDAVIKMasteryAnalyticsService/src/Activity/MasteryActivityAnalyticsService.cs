/*
 * Tracks the nesting of activity, round and question while sending the matching start, end,
 * feedback, hint, scoring, complete and cancel analytics events. The expected order is an activity
 * start, then for each round a round start, question start and end pairs and a round end, then an
 * activity complete or cancel. A call made out of order does not fail: the validity checks log a
 * warning and create default activity or round data with fresh instance ids. Current ids live in
 * the shared InstanceIdGenerator and question details in PersistentRoundData, so the video service
 * reading the same objects sees the same context. Scoring, start and complete events passing
 * through the dispatcher are collected into the activity data, and whether any scoring event was
 * collected decides the complete event's forced result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Core.Analytics.Client;
using CYDAVIK.Core.Analytics.Client.Dispatcher;
using CYDAVIK.Core.Analytics.Events.Mastery.Activity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;
using AnalyticsClient = CYDAVIK.Core.Analytics.Client.AnalyticsClient;
using ScoringData = CYDAVIK.Core.Analytics.Events.Mastery.Activity.ScoringData;

namespace CYDAVIK.MasteryAnalyticsService.Activity
{
    internal class MasteryActivityAnalyticsService : IMasteryActivityAnalyticsService
    {
        private AnalyticsClient _analyticsClient;
        private InstanceIdGenerator _instanceIdGenerator;

        private PersistentActivityData _activityData;
        private PersistentRoundData _roundData;

        /// <summary>
        /// Subscribes to the dispatcher's log requests for the life of the service; the handler
        /// fills the activity's ScoringEvents.
        /// </summary>
        [Inject]
        private void InjectDependencies(AnalyticsClient analyticsClient, InstanceIdGenerator instanceIdGenerator)
        {
            _analyticsClient = analyticsClient;
            _instanceIdGenerator = instanceIdGenerator;

            analyticsClient.Dispatcher.OnEventLogRequest += HandleEventLogRequestEventArgs;
        }

        public void DispatchActivityStartAnalyticsEvent(string id, string mode, string moduleId, string nodeId,
            string launchContext, string lessonId = "", JObject adaptiveProcessData = null)
        {
            // Clearing first drops any previous activity's round and question ids, so events of
            // the new activity never carry them.
            ClearActivityData();

            // The activity data also exposes the shared generator through its obsolete property.
            _activityData = new PersistentActivityData
            {
                Id = id ?? string.Empty,
                Mode = mode ?? string.Empty,
                ScoringEvents = new List<EventLogRequest.Event>(),
                InstanceIdGenerator = _instanceIdGenerator,
            };
            _instanceIdGenerator.GenerateActivityInstanceId();

            ActivityStartEvent e = new ActivityStartEvent
            {
                ModuleId = moduleId ?? string.Empty,
                NodeId = nodeId ?? string.Empty,
                LaunchContext = launchContext ?? ActivityAnalyticsConstants.LaunchContextRecommendationList,

                Id = _activityData.Id,
                Mode = _activityData.Mode,
                InstanceId = _instanceIdGenerator.ActivityInstanceId,

                LessonId = lessonId ?? string.Empty,
                AdaptiveProcessData = adaptiveProcessData ?? JObject.FromObject(new object())
            };

            _analyticsClient.LogEvent(e);
        }

        /// <summary>
        /// Replaces the shared activity instance id, so later events of an activity that was
        /// already started carry the new id.
        /// </summary>
        public void DispatchActivityRecommendationAnalyticsEvent(string[] receivedCids, string[] displayedCids, string adaptiveVersion, string ftueStatusType)
        {
            _instanceIdGenerator.GenerateActivityInstanceId();
            
            ActivityRecommendationEvent e = new ActivityRecommendationEvent
            {
                DisplayedActivityIds = displayedCids,
                ReceivedActivityIds = receivedCids,
                FtueStatus = ftueStatusType,
                AdaptiveVersion = adaptiveVersion
            };
            
            _analyticsClient.LogEvent(e);
        }

        /// <summary>
        /// Starting a round while another is open replaces its data and round id without sending a
        /// round end event.
        /// </summary>
        public void DispatchRoundStartAnalyticsEvent(int roundIndex, string roundType = "review", string roundName = "")
        {
            CheckIfValidActivityData();

            _instanceIdGenerator.GenerateRoundInstanceId();
            // The question fields stay null until a question starts, so only the round index and
            // name are known here.
            _roundData = new PersistentRoundData
            {
                RoundIndex = roundIndex,
                RoundName = roundName,
            };

            ActivityRoundStartEvent e = new ActivityRoundStartEvent
            {
                Id = _activityData.Id,
                InstanceId = _instanceIdGenerator.ActivityInstanceId,
                RoundInstanceId = _instanceIdGenerator.RoundInstanceId,
                RoundIndex = roundIndex,
                RoundName = roundName ?? string.Empty,
                RoundType = roundType ?? string.Empty
            };

            _analyticsClient.LogEvent(e);
        }

        /// <summary>
        /// Question details are stored in the round data because the question end, feedback, hint
        /// and scoring events reuse them instead of taking them as arguments.
        /// </summary>
        public void DispatchQuestionStartAnalyticsEvent(int questionIndex, string questionName, string questionType, string mode, string target,
            string[] distractors)
        {
            CheckIfValidRoundData();

            // A new question id is made on every start, even if the previous question was not
            // ended.
            _instanceIdGenerator.GenerateQuestionInstanceId();
            _roundData.QuestionIndex = questionIndex;
            _roundData.QuestionMode = mode ?? string.Empty;
            _roundData.QuestionName = questionName ?? string.Empty;
            _roundData.QuestionType = questionType ?? string.Empty;
            _roundData.QuestionTarget = target ?? string.Empty;
            _roundData.QuestionDistractors = distractors ?? Array.Empty<string>();

            ActivityQuestionStart e = new ActivityQuestionStart
            {
                Id = _activityData.Id,
                InstanceId = _instanceIdGenerator.ActivityInstanceId,
                RoundInstanceId = _instanceIdGenerator.RoundInstanceId,
                RoundIndex = _roundData.RoundIndex,
                QuestionInstanceId = _instanceIdGenerator.QuestionInstanceId,
                QuestionIndex = _roundData.QuestionIndex,
                QuestionName = _roundData.QuestionName,
                QuestionType = _roundData.QuestionType,
                Mode = _roundData.QuestionMode,
                Target = _roundData.QuestionTarget,
                Distractors = _roundData.QuestionDistractors
            };

            _analyticsClient.LogEvent(e);
        }

        /// <summary>
        /// Sends the stored question details, then clears the question id and resets the details.
        /// After that, a round end or cancel omits the question fields, and a second end call sends
        /// index 0 with empty values.
        /// </summary>
        public void DispatchQuestionEndAnalyticsEvent()
        {
            CheckIfValidRoundData();

            ActivityQuestionComplete e = new ActivityQuestionComplete
            {
                Id = _activityData.Id,
                InstanceId = _instanceIdGenerator.ActivityInstanceId,
                RoundInstanceId = _instanceIdGenerator.RoundInstanceId,
                RoundIndex = _roundData.RoundIndex,
                QuestionInstanceId = _instanceIdGenerator.QuestionInstanceId,
                QuestionIndex = _roundData.QuestionIndex,
                QuestionName = _roundData.QuestionName,
                QuestionType = _roundData.QuestionType,
                Mode = _roundData.QuestionMode,
                Target = _roundData.QuestionTarget,
                Distractors = _roundData.QuestionDistractors
            };

            _analyticsClient.LogEvent(e);

            _instanceIdGenerator.ClearQuestionInstanceId();
            _roundData.QuestionIndex = 0;
            _roundData.QuestionMode = string.Empty;
            _roundData.QuestionName = string.Empty;
            _roundData.QuestionType = string.Empty;
            _roundData.QuestionTarget = string.Empty;
            _roundData.QuestionDistractors = Array.Empty<string>();
        }

        /// <summary>
        /// Feedback and hint events take the mode of the current question, not the activity mode
        /// given at activity start.
        /// </summary>
        public void DispatchFeedbackAnalyticsEvent(int feedbackIndex, string feedbackType)
        {
            CheckIfValidRoundData();

            ActivityFeedbackEvent e = new ActivityFeedbackEvent
            {
                Id = _activityData.Id,
                Mode = _roundData.QuestionMode,
                InstanceId = _instanceIdGenerator.ActivityInstanceId,
                RoundInstanceId = _instanceIdGenerator.RoundInstanceId,
                RoundIndex = _roundData.RoundIndex,
                QuestionInstanceId = _instanceIdGenerator.QuestionInstanceId,
                QuestionIndex = _roundData.QuestionIndex,
                FeedbackIndex = feedbackIndex,
                FeedbackType = feedbackType ?? string.Empty,
            };

            _analyticsClient.LogEvent(e);
        }

        public void DispatchHintAnalyticsEvent(int hintIndex, string hintType)
        {
            CheckIfValidRoundData();

            ActivityHintEvent e = new ActivityHintEvent
            {
                Id = _activityData.Id,
                Mode = _roundData.QuestionMode,
                InstanceId = _instanceIdGenerator.ActivityInstanceId,
                RoundInstanceId = _instanceIdGenerator.RoundInstanceId,
                RoundIndex = _roundData.RoundIndex,
                QuestionInstanceId = _instanceIdGenerator.QuestionInstanceId,
                QuestionIndex = _roundData.QuestionIndex,
                HintIndex = hintIndex,
                HintType = hintType ?? string.Empty,
            };

            _analyticsClient.LogEvent(e);
        }

        /// <summary>
        /// Returns the live object, not a copy. If no activity was started, it first creates
        /// default data and logs a warning.
        /// </summary>
        public PersistentActivityData GetActivityData()
        {
            CheckIfValidActivityData();
            
            return _activityData;
        }

        /// <summary>
        /// Works like GetActivityData, but also makes sure activity data exists before creating any
        /// default round.
        /// </summary>
        public PersistentRoundData GetRoundData()
        {
            CheckIfValidRoundData();

            return _roundData;
        }

        public InstanceIdGenerator GetInstanceIdGenerator()
        {
            return _instanceIdGenerator;
        }

        public void ClearActivityData()
        {
            ClearRoundData();

            _instanceIdGenerator.ClearActivityInstanceId();
            _activityData = null;
        }

        /// <summary>
        /// Question fields are added only when a question id is set, meaning a question was started
        /// and not ended or a scoring event created one. The round and question state are cleared
        /// afterwards.
        /// </summary>
        public void DispatchRoundEndAnalyticsEvent()
        {
            CheckIfValidRoundData();

            ActivityRoundCompleteEvent e = new ActivityRoundCompleteEvent
            {
                Id = _activityData.Id,
                InstanceId = _instanceIdGenerator.ActivityInstanceId,
                RoundInstanceId = _instanceIdGenerator.RoundInstanceId,
                RoundIndex = _roundData.RoundIndex
            };

            if (!string.IsNullOrEmpty(_instanceIdGenerator.QuestionInstanceId))
            {
                e.QuestionInstanceId = _instanceIdGenerator.QuestionInstanceId;
                e.QuestionIndex = _roundData.QuestionIndex;
            }

            _analyticsClient.LogEvent(e);

            ClearRoundData();
        }

        /// <summary>
        /// Activity state is left in place after this event; ClearActivityData or the next activity
        /// start clears it.
        /// </summary>
        public void DispatchActivityCompleteAnalyticsEvent()
        {
            CheckIfValidActivityData();

            // ForcedResult is empty when any scoring event was collected and "PASS" when none was.
            // For example, an activity that never logged a scoring event through the dispatcher is
            // sent as PASS.
            string result = _activityData.ScoringEvents.Any(scoringEvent => scoringEvent.Data is ActivityScoringEvent) ? "" : "PASS";

            ActivityCompleteEvent e = new ActivityCompleteEvent
            {
                Id = _activityData.Id,
                ForcedResult = result,
                InstanceId = _instanceIdGenerator.ActivityInstanceId,
            };
            _analyticsClient.LogEvent(e);
        }

        /// <summary>
        /// Scoring outside a started question gets a new question id. That id stays set until a
        /// question end or a round clear removes it, so further scoring events in that gap share
        /// it.
        /// </summary>
        public void DispatchActivityScoringAnalyticsEvent(int attemptIndex, int score, string contentValue, int hints)
        {
            CheckIfValidRoundData();

            if (string.IsNullOrEmpty(_instanceIdGenerator.QuestionInstanceId))
                _instanceIdGenerator.GenerateQuestionInstanceId();
            
            ActivityScoringEvent e = new ActivityScoringEvent
            {
                ScoringInfo = new ScoringData
                {
                    AttemptIndex = attemptIndex,
                    ContentValue = contentValue ?? string.Empty,
                    Hints = hints,
                    Score = score
                },
                Id = _activityData.Id,
                Mode = _activityData.Mode,
                RoundIndex = _roundData.RoundIndex,
                RoundName = _roundData.RoundName ?? string.Empty,
                QuestionIndex = _roundData.QuestionIndex,
                InstanceId = _instanceIdGenerator.ActivityInstanceId,
                RoundInstanceId = _instanceIdGenerator.RoundInstanceId,
                QuestionInstanceId = _instanceIdGenerator.QuestionInstanceId,
            };

            _analyticsClient.LogEvent(e);
        }

        /// <summary>
        /// Marks the activity data as canceled without clearing it. Round and question fields are
        /// attached only for the levels whose ids are set.
        /// </summary>
        public void DispatchActivityCancelAnalyticsEvent(string cancelReason)
        {
            CheckIfValidActivityData();

            _activityData.WasCanceled = true;

            ActivityCancelEvent e = new ActivityCancelEvent
            {
                CancelReason = cancelReason ?? string.Empty,
                Id = _activityData.Id,
                InstanceId = _instanceIdGenerator.ActivityInstanceId
            };

            // The round id and _roundData are always set and cleared together, so a non-empty id
            // means _roundData is not null here.
            if (!string.IsNullOrEmpty(_instanceIdGenerator.RoundInstanceId))
            {
                e.RoundInstanceId = _instanceIdGenerator.RoundInstanceId;
                e.RoundIndex = _roundData.RoundIndex;
            }

            if (!string.IsNullOrEmpty(_instanceIdGenerator.QuestionInstanceId))
            {
                e.QuestionInstanceId = _instanceIdGenerator.QuestionInstanceId;
                e.QuestionIndex = _roundData.QuestionIndex;
            }

            _analyticsClient.LogEvent(e);
        }

        /// <summary>
        /// Default activity data has an empty Id and Mode and a fresh instance id, so events still
        /// go out but cannot be tied to a started activity.
        /// </summary>
        private void CheckIfValidActivityData()
        {
            if (_activityData != null)
            {
                return;
            }
            
            Debug.LogWarning("Start Activity was never called; sending default _activityData values for now. This will break adaptivity.");
            _instanceIdGenerator.GenerateActivityInstanceId();
            _activityData = new PersistentActivityData
            {
                Id = "",
                Mode = "",
                ScoringEvents = new List<EventLogRequest.Event>(),
            };
        }

        /// <summary>
        /// Ensures activity data first, so every round-level event has both levels. The default
        /// round has index 0 and a null name and null question fields.
        /// </summary>
        private void CheckIfValidRoundData()
        {
            CheckIfValidActivityData();
            
            if (_roundData != null)
            {
                return;
            }
            
            Debug.LogWarning("Start Round was never called; sending default _roundData values. Round-based activities require calling Start/End Round for Adaptivity to function.");
            _instanceIdGenerator.GenerateRoundInstanceId();
            _roundData = new PersistentRoundData
            {
                RoundIndex = 0,
                QuestionIndex = 0
            };
        }

        /// <summary>
        /// Clears the question id along with the round id, since a question never outlives its
        /// round.
        /// </summary>
        private void ClearRoundData()
        {
            _instanceIdGenerator.ClearRoundInstanceId();
            _instanceIdGenerator.ClearQuestionInstanceId();
            _roundData = null;
        }

        /// <summary>
        /// Keeps only the scoring, start and complete events from each outgoing request and appends
        /// them to the current activity's list, creating default activity data if needed. A request
        /// with none of these events changes nothing.
        /// </summary>
        private void HandleEventLogRequestEventArgs(object sender, EventLogRequestEventArgs e)
        {
            List<EventLogRequest.Event> analyticsEvents = e.Request.Events
                .Where(logRequestEvent => logRequestEvent.Data is ActivityScoringEvent ||
                                          logRequestEvent.Data is ActivityStartEvent ||
                                          logRequestEvent.Data is ActivityCompleteEvent).ToList();

            if (!analyticsEvents.Any())
            {
                return;
            }

            CheckIfValidActivityData();
            
            foreach (EventLogRequest.Event activityEvent in analyticsEvents)
            {
                _activityData.ScoringEvents.Add(activityEvent);
            }
        }
    }
}
