/*
 * Defines the logging calls a round makes for learning analytics: taps and drags with a Vector2
 * position and object names, plus start, submit and end events for rounds and questions, split
 * into Build and Identify variants.
 */
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    internal interface ITwirlyWordsLearningAnalyticsReporter
    {
        void LogTapEvent(Vector2 position, string objectName, string objectValue, bool isInteractable);
        void LogDragBeginEvent(Vector2 position, string objectName, string objectValue, bool isInteractable);
        void LogDragEndEvent(Vector2 position, string objectName, string destinationObjectName);
        void LogEndRoundEvent(bool isCorrect, bool usedScaffolding, int attempts);
        void LogStartRoundEvent_Build(int roundIndex, string targetValue, object possibleChoices);
        void LogStartQuestionEvent_Build(string unitName, int roundIndex, object targetValue);
        void LogEndQuestionEvent();
        /// <summary>
        /// Answer and target values are typed as object, so any value shape can be passed, while
        /// the kind of submission comes from SubmitEvent.EventType.
        /// </summary>
        void LogSubmitEvent_Build(bool isCorrect, SubmitEvent.EventType submitType, object answerValue, object targetValue);
        void LogStartRoundEvent_Identify(int roundIndex, object targetValue);
        void LogStartQuestionEvent(string unitName, int roundIndex);
        void LogEndQuestionEvent_Identify(int correctAnswers, int wrongAnswers);
        void LogSubmitEvent_Identify(bool isCorrect, SubmitEvent.EventType submitType);
    }
}
