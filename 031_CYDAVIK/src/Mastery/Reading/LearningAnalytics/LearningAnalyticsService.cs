/*
 * Records learning analytics for one activity at a time. Each Log method builds an event and hands
 * it to AddAnalyticsEvent, which forwards every event to the injected activity service. When
 * LogStartActivity resolved a mastery analytics service from configuration data, AddAnalyticsEvent
 * also mirrors rounds, hints and submissions into it. Paired calls (activity start and end, pause
 * and unpause, drag begin and end, focus loss and regain) keep the start time in a field, and the
 * closing call reads that field to compute elapsed milliseconds. LogStartActivity must come before
 * LogEndActivity, and LogDragBegin before LogDragEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.LegacyPort;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using CYDAVIK.MasteryAnalyticsService.Activity;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics
{
    public class LearningAnalyticsService : ILearningAnalyticsService
    {
        [Inject]
        private JsonServices.V1.Interfaces.IJsonService JsonService { get; set; }
        [Inject]
        private IReadingActivityService _activityService;
        [Inject]
        private ILogService _logService;

        // Game Round constants
        public Dictionary<GameRoundType, string> ReadableGameRoundTypes => _readableGameRoundTypes;

        /// <summary>
        /// Shared static map from round type to its snake_case label, which callers read through
        /// ReadableGameRoundTypes.
        /// </summary>
        private static readonly Dictionary<GameRoundType, string> _readableGameRoundTypes = new Dictionary<GameRoundType, string>
        {
            { GameRoundType.Gameplay, "gameplay_round" },
            { GameRoundType.Tutorial, "tutorial_round" },
            { GameRoundType.Tapping, "tapping_round" },
            { GameRoundType.SOUNDSLIDER, "soundslider_round" },
            { GameRoundType.CvcBuildingTutorial, "cvc_building_tutorial_round" },
            { GameRoundType.Unknown, "unknown_round" }
        };

        // Game quit type constants
        private static readonly Dictionary<GameEndType, string> _readableGameQuitTypes = new Dictionary<GameEndType, string>()
        {
            { GameEndType.Cancel, "CANCEL" },
            { GameEndType.Complete, "COMPLETE" },
            { GameEndType.Exception, "CANCEL" }
        };

        /// <summary>
        /// Set by Initialize and used as the UnitName of the activity start event, which
        /// LogEndActivity copies into the end event.
        /// </summary>
        private string _gameName;

        // Set to null when not in use.
        private MutableTuple<ActivityStartEvent, DateTime> _gameStartInfo;
        /// <summary>
        /// Non-null only between LogDragBegin and LogDragEnd; the end call reads the start time and
        /// position from it.
        /// </summary>
        private MutableTuple<DragBeginInteractionEvent, DateTime> _dragBeginInfo;
        /// <summary>
        /// Set by LogPause(true) and cleared by LogPause(false); a second pause before an unpause
        /// restarts the timer.
        /// </summary>
        private MutableTuple<ActivityPauseEvent, DateTime> _activityPauseInfo;

        /// <summary>
        /// Stamped when focus is lost; LogFocus(true) subtracts it from now.
        /// </summary>
        private DateTime _backgroundTime;

        /// <summary>
        /// Static and assigned outside this class; when it is null, LogStartActivity skips the
        /// mastery setup and only the activity service receives events.
        /// </summary>
        public static Zenject.DiContainer ZenjectContainer;

        /// <summary>
        /// Per-round counters, reset by each RoundStartEvent: _hints holds the latest feedback
        /// level and _attempts counts submits.
        /// </summary>
        private int _hints;
        private int _attempts;
        /// <summary>
        /// Set to 0 when an activity with configuration data starts and raised by one per
        /// RoundEndEvent, so the first round is reported as 0 and the second as 1.
        /// </summary>
        private int _roundIndex;
        private string _roundContentValue = "";
        /// <summary>
        /// Stays null unless configuration data was found at activity start; every use in this
        /// class is null-guarded.
        /// </summary>
        private IMasteryActivityAnalyticsService _newMasteryAnalyticsService;

        #region ILearningAnalyticsService

        /// <summary>
        /// Only the name is kept; the game argument is not read.
        /// </summary>
        public void Initialize(CYDAVIK.GameSdk.V1.Interfaces.IGame game, string gameName)
        {
            _gameName = gameName;
        }

        #region Activity related

        public void LogStartActivity(ActivityType activityType = ActivityType.Game, Dictionary<string, object> optionalParams = null)
        {
            // The mastery branch needs a resolved StateContainer whose Configuration has non-empty
            // Data; otherwise only the legacy start event is sent.
            var currentState = ZenjectContainer?.Resolve<StateContainer>();
            if (currentState?.Configuration!=null && !String.IsNullOrEmpty(currentState.Configuration.Data))
            {
                _newMasteryAnalyticsService =
                    ZenjectContainer.Resolve<
                        IMasteryActivityAnalyticsService>();
                
                // Data is the JSON of a start response: its "activity_data" supplies the
                // identifiers and its "adaptive_process_data" is passed on as a JObject. ModuleId
                // is passed before NodeId.
                var configuration = JsonService.Deserialize<LegacyPortReadingActivityStartResponse>(currentState.Configuration.Data);
                var activityInfo = configuration.LegacyPortActivityInfo;
                var adaptiveProcessData = configuration.AdaptiveProcessData;
                
                _roundIndex = 0;
                
                _newMasteryAnalyticsService.DispatchActivityStartAnalyticsEvent(
                    activityInfo.Id,
                    activityInfo.Level,
                    activityInfo.ModuleId,
                    activityInfo.NodeId,
                    "recommendation_list",
                    "",
                    adaptiveProcessData);
            }

            // Each start gets a fresh GUID as its UnitUuid; the tuple keeps the event and its
            // start time for LogEndActivity.
            var starteEvent = new ActivityStartEvent(_gameName, Guid.NewGuid().ToString());
            _gameStartInfo = new MutableTuple<ActivityStartEvent, DateTime>(starteEvent, DateTime.Now);

            if (optionalParams != null)
            {
                // Added before dispatch so the caller's extra fields travel with the start event.
                foreach (var param in optionalParams)
                {
                    starteEvent.AddField(param.Key, param.Value);
                }
            }

            AddAnalyticsEvent(starteEvent);
        }

        #endregion

        #region Game events

        public void LogPause(bool isPaused)
        {
            if (isPaused)
            {
                var pauseEvent = new ActivityPauseEvent();
                _activityPauseInfo = new MutableTuple<ActivityPauseEvent, DateTime>(pauseEvent, DateTime.Now);
                AddAnalyticsEvent(pauseEvent);
            }
            else
            {
                // The duration comes from an earlier LogPause(true), which is what sets _activityPauseInfo; without one it is 0.
                var unpauseEvent = new ActivityUnpauseEvent(_activityPauseInfo != null ? (long)(DateTime.Now - _activityPauseInfo.Item2).TotalMilliseconds : 0);
                // Cleared so that a later unpause does not measure again: a pause at 0 ms and an
                // unpause at 1500 ms report 1500, and another unpause reports 0.
                _activityPauseInfo = null;
                AddAnalyticsEvent(unpauseEvent);
            }
        }

        public void LogFocus(bool isFocused)
        {
            if (isFocused)
            {
                // A focus loss 5 s earlier gives 5000.
                var resumeBackgroundEvent = new ResumeFromBackgroundEvent((long)(DateTime.Now - _backgroundTime).TotalMilliseconds);
                AddAnalyticsEvent(resumeBackgroundEvent);
            }
            else
            {
                _backgroundTime = DateTime.Now;
                var backgroundEvent = new GoToBackgroundEvent();
                AddAnalyticsEvent(backgroundEvent);
            }
        }

        public void LogInactivityPrompt(string promptName, long idleTimeDuration)
        {
            var event_inactivityPrompt = new InactivityPromptEvent(promptName, idleTimeDuration);
            AddAnalyticsEvent(event_inactivityPrompt);
        }

        public void LogFeedback(string feedbackName, int feedbackLevel)
        {
            var event_feedback = new FeedbackEvent(feedbackName, feedbackLevel);
            AddAnalyticsEvent(event_feedback);
        }

        #endregion

        #region Interactions

        public void LogSubmit(bool isCorrect, SubmitEvent.EventType submitType, object answerValue, object targetValue)
        {
            // AddAnalyticsEvent counts each submit as an attempt for the current round.
            var submitEvent = new SubmitEvent(isCorrect, submitType, answerValue, targetValue);
            AddAnalyticsEvent(submitEvent);
        }

        public void LogTap(Vector2 position, bool isInteractable, string objectName)
        {
            // TapInteractionEvent takes the object name before the interactable flag, the reverse
            // of this method's parameter order.
            var tapEvent = new TapInteractionEvent(position, objectName, isInteractable);
            AddAnalyticsEvent(tapEvent);
        }

        public void LogDragBegin(Vector2 position, string objectName, bool isInteractable)
        {
            var dragBeginEvent = new DragBeginInteractionEvent(position, objectName, isInteractable);
            _dragBeginInfo = new MutableTuple<DragBeginInteractionEvent, DateTime>(dragBeginEvent, DateTime.Now);
            AddAnalyticsEvent(dragBeginEvent);
        }

        public void LogDragEnd(Vector2 position, string objectName)
        {
            // An end without a begin is logged as fatal, reported as an error and dropped without
            // sending an event.
            if (_dragBeginInfo == null)
            {
                var unexpectedBehaviorMsg = "LearningAnalyticsService: Attempting to call DragEnd before calling DragBegin. This is not allowed.";
                _logService.Fatal(unexpectedBehaviorMsg);
                _activityService.ReportError(ErrorSeverity.ERROR, unexpectedBehaviorMsg);
                return;
            }
            var duration = (long)(DateTime.Now - _dragBeginInfo.Item2).TotalMilliseconds;
            // Position is read by index, so [0] and [1] rebuild the start point as a Vector2.
            var dragStartPosition = _dragBeginInfo.Item1.Position;
            // Cleared before dispatch, so the next end needs a new begin.
            _dragBeginInfo = null;
            var dragEndEvent = new DragEndInteractionEvent(position, new Vector2(dragStartPosition[0], dragStartPosition[1]), objectName, duration);
            AddAnalyticsEvent(dragEndEvent);
        }

        #endregion

        public void LogEndActivity(GameEndType gameEndType, int? score)
        {
            // The mastery cancel and complete events go out before the start check, so they are
            // sent even without LogStartActivity; an Exception end sends neither.
            if (_newMasteryAnalyticsService != null && gameEndType == GameEndType.Cancel)
            {
                _newMasteryAnalyticsService.DispatchActivityCancelAnalyticsEvent("playerQuit");
            }
            if (_newMasteryAnalyticsService != null && gameEndType == GameEndType.Complete)
            {
                _newMasteryAnalyticsService.DispatchActivityCompleteAnalyticsEvent();
            }
            
            if (_gameStartInfo == null)
            {
                var unexpectedBehaviorMsg = "LearningAnalyticsService: Attempting to call EndGame before calling StartGame. This is not allowed.";
                _logService.Fatal(unexpectedBehaviorMsg);
                _activityService.ReportError(ErrorSeverity.ERROR, unexpectedBehaviorMsg);
                return;
            }

            // Example: a start 90 s earlier gives 90000; the start slot is then cleared, so a
            // second end call hits the guard above.
            var duration = (long)(DateTime.Now - _gameStartInfo.Item2).TotalMilliseconds;
            var gameStartInfoEvent = _gameStartInfo.Item1;
            _gameStartInfo = null;
            // The status comes from the quit map: Cancel and Exception both give "CANCEL" and
            // Complete gives "COMPLETE"; any other GameEndType makes the indexer throw
            // KeyNotFoundException.
            var endEvent = new ActivityEndEvent(_readableGameQuitTypes[gameEndType], duration, score, gameStartInfoEvent.UnitName, gameStartInfoEvent.UnitUuid);
            AddAnalyticsEvent(endEvent);
        }

        public void AddAnalyticsEvent(IAnalyticsEvent analyticsEvent)
        {
            // Each round is reported to the mastery service as one round holding one question at
            // index 0, with the round's target as its content.
            if (analyticsEvent is RoundStartEvent roundStartEvent)
            {
                _hints = 0;
                _attempts = 0;
                _roundContentValue = "";
                // Example: a target_value of 42 gives "42"; without that field the content stays
                // empty.
                if (roundStartEvent.OptionalParams.ContainsKey("target_value"))
                {
                    var targetValue = roundStartEvent.OptionalParams["target_value"];
                    _roundContentValue = targetValue.ToString();
                }
                
                _newMasteryAnalyticsService?.DispatchRoundStartAnalyticsEvent(_roundIndex, "review");
                _newMasteryAnalyticsService?.DispatchQuestionStartAnalyticsEvent(0, "", "", "", _roundContentValue, System.Array.Empty<string>());
            }
            else if (analyticsEvent is RoundEndEvent)
            {
                // Question end is sent before round end, mirroring the start order, and the index
                // rises only after both are dispatched.
                _newMasteryAnalyticsService?.DispatchQuestionEndAnalyticsEvent();
                _newMasteryAnalyticsService?.DispatchRoundEndAnalyticsEvent();
                _roundIndex++;
            }
            else if (analyticsEvent is FeedbackEvent feedbackEvent)
            {
                // Example: FeedbackLevel 2 gives idx 1 and _hints 2; scoring is sent with score 0
                // and the attempts so far.
                var idx = feedbackEvent.FeedbackLevel - 1; // provided index starts at 1, and the hints themseleves start at a zero-based index
                _hints = feedbackEvent.FeedbackLevel;
                _newMasteryAnalyticsService?.DispatchActivityScoringAnalyticsEvent(
                    _attempts,
                    0,
                    _roundContentValue,
                    _hints);
                _newMasteryAnalyticsService?.DispatchFeedbackAnalyticsEvent(idx, "hint");
                _newMasteryAnalyticsService?.DispatchHintAnalyticsEvent(idx, feedbackEvent.FeedbackName);
            }
            else if (analyticsEvent is SubmitEvent submitEvent)
            {
                // Every submit counts as an attempt, but only a correct one sends scoring 1 and
                // feedback at index _attempts-1, so a correct third submit sends index 2.
                _attempts = _attempts + 1;
                if (_newMasteryAnalyticsService != null && submitEvent.IsCorrect)
                {
                    _newMasteryAnalyticsService.DispatchActivityScoringAnalyticsEvent(
                        _attempts,
                        1,
                        _roundContentValue,
                        _hints);
                    _newMasteryAnalyticsService.DispatchFeedbackAnalyticsEvent(_attempts-1, "correct_answer_feedback");
                }
            }
            
            // Every event, whichever branch matched, still reaches the activity service.
            _activityService.AddAnalyticsEvent(analyticsEvent);
        }

        #endregion
    }
}
