/*
 * Learning analytics for one game session. Initialize binds an IGame and a game name. The Log
 * methods then record the start, pauses, focus changes, inactivity prompts, feedback, answer
 * submits, taps, drags and the end, and AddAnalyticsEvent accepts any IAnalyticsEvent.
 * GameRoundType lists the round kinds, and ReadableGameRoundTypes maps them to readable names.
 */
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces
{
    public enum GameRoundType {
        Gameplay,
        Tutorial,
        Tapping,
        SOUNDSLIDER,
        CvcBuildingTutorial,
        Unknown
    }

    public interface ILearningAnalyticsService
    {
        Dictionary<GameRoundType, string> ReadableGameRoundTypes { get; }

        void Initialize(IGame game, string gameName);

        /// <summary>
        /// Called with no arguments, it logs ActivityType.Game with no extra parameters.
        /// </summary>
        void LogStartActivity(ActivityType activityType = ActivityType.Game, Dictionary<string, object> optionalParams = null);
        void LogPause(bool isPaused);
        void LogFocus(bool isFocused);
        void LogInactivityPrompt(string promptName, long idleTimeDuration);
        void LogFeedback(string feedbackName, int feedbackLevel);
        void LogSubmit(bool isCorrect, SubmitEvent.EventType submitType, object answerValue, object targetValue);
        void LogTap(Vector2 position, bool isInteractable, string objectName);
        void LogDragBegin(Vector2 position, string objectName, bool isInteractable);
        void LogDragEnd(Vector2 position, string objectName);
        /// <summary>
        /// score is nullable, so an end can be logged without a score.
        /// </summary>
        void LogEndActivity(GameEndType gameQuitType, int? score);
        void AddAnalyticsEvent(IAnalyticsEvent analyticsEvent);
    }
}
