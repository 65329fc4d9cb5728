using UnityEngine;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics
{
    /// <summary>
    /// The learner actions and unit ends every game reporter logs; a start event must be logged
    /// before its end event (question, drag) so the duration can be worked out.
    /// </summary>
    public interface ILearningAnalyticsReporter
    {
        void LogStartQuestionEvent(string unitName, int roundIndex);
        void LogEndQuestionEvent();
        /// <summary>
        /// A tap or drag on an object the learner may use is interactable unless told otherwise.
        /// </summary>
        void LogTapEvent(Vector2 position, string objectName, string objectValue, bool isInteractable = true);
        void LogDragBeginEvent(Vector2 position, string objectName, string objectValue, bool isInteractable = true);
        void LogDragEndEvent(Vector2 position, string objectName, string destinationObjectName);
        void LogEndRoundEvent(bool isCorrect, bool usedScaffolding, int attempts);
    }
}
