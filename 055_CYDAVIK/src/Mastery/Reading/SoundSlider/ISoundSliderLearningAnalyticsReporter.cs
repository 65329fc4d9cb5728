/*
 * Contract for reporting learning-analytics events from the game: round start and end, inactivity
 * prompts, feedback, answer submissions, and taps and drags with their screen position, object
 * name and phoneme.
 */
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal interface ISoundSliderLearningAnalyticsReporter
    {
        /// <summary>
        /// targetValue and possibleChoices are typed object, so each caller may pass whatever
        /// round-specific value it has.
        /// </summary>
        void StartRound(GameRoundType gameRoundType, int roundIndex, object targetValue, object possibleChoices);
        void EndRound(bool isCorrect, bool usedScaffolding, int attempts);
        void InactivityPrompt(string promptName, long idleTimeDuration);
        void Feedback(string feedbackName, int feedbackLevel);
        void Submit(bool isCorrect, SubmitEvent.EventType eventType, object answerValue, object targetValue);
        void Tap(Vector2 position, string objectName, string phonemeValue, bool isInteractable);
        void DragBegin(Vector2 position, string objectName, string phonemeValue, bool isInteractable);
        void DragEnd(Vector2 position, string objectName, string phonemeValue, string destinationObjectName);
    }
}
