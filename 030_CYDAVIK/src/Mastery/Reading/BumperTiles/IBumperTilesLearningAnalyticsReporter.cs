/*
 * Reports learning analytics for the game: rounds wrap questions, and between StartQuestion and
 * EndQuestion the game records taps, submissions, feedback and inactivity prompts.
 */
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    internal interface IBumperTilesLearningAnalyticsReporter
    {
        /// <summary>
        /// Target and answer values are passed as object, so any value type can be reported.
        /// </summary>
        void StartRound(GameRoundType gameRoundType, int roundIndex, object targetValue);
        void StartQuestion();
        void EndQuestion();
        void EndRound(bool isCorrect, bool usedScaffolding, int attempts);
        void InactivityPrompt(string promptName, long idleTimeDuration);
        void Feedback(string feedbackName, int feedbackLevel);
        void Submit(bool isCorrect, SubmitEvent.EventType eventType, object answerValue, object targetValue);
        /// <summary>
        /// The letter is optional and defaults to null for taps that have no letter.
        /// </summary>
        void Tap(Vector2 position, string objectName, bool isInteractable, string letter = null);
    }

}
