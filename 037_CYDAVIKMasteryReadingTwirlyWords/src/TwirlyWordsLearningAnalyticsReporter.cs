/*
 * Turns moments in the identify and build activities into analytics events and passes each one to
 * LearningAnalyticsService. Start methods create a question or round event with a fresh GUID and
 * store it with the current time in QuestionStartInfo or RoundStartInfo. The matching end methods
 * read that stored pair back through PopulateUnitStartFields to get duration, name, id and index,
 * so a start must be logged before its end. Drag end likewise reads the pair saved by drag begin.
 * Submit methods send an activity-specific event and, in some cases, a generic SubmitEvent.
 */
using System;
using CYDAVIK.Mastery.Reading.LearningAnalytics;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    /// <summary>
    /// Reporter contract for this game: the shared reporter calls plus round, question and submit
    /// logging, split by the identify and build activities.
    /// </summary>
    public interface ITwirlyWordsLearningAnalyticsReporter : ILearningAnalyticsReporter {

        #region Identify
        /// <summary>
        /// Identify round start event
        /// </summary>
        void LogStartRoundEvent_Identify(int roundIndex, object targetValue);

        /// <summary>
        /// Identify Question end event
        /// </summary>
        void LogEndQuestionEvent_Identify(int correctAnswers, int wrongAnswers);

        /// <summary>
        /// Identify submit event
        /// </summary>
        void LogSubmitEvent_Identify(bool isCorrect, SubmitEvent.EventType submitType);
        #endregion

        #region Build

        /// <summary>
        /// Build round start event
        /// </summary>
        void LogStartRoundEvent_Build(int roundIndex, string targetValue, object possibleChoices);

        /// <summary>
        /// Build Question start event
        /// </summary>
        void LogStartQuestionEvent_Build(string unitName, int roundIndex, object targetValue);

        /// <summary>
        /// Build submit event
        /// </summary>
        void LogSubmitEvent_Build(bool isCorrect, SubmitEvent.EventType submitType, object answerValue, object targetValue);
        #endregion
    }
    
    internal class TwirlyWordsLearningAnalyticsReporter : LearningAnalyticsReporterBase, ITwirlyWordsLearningAnalyticsReporter
    {
        #region Base

        public void LogStartQuestionEvent(string unitName, int roundIndex)
        {
            var questionStartEvent = new QuestionStartEvent(unitName, Guid.NewGuid().ToString(), roundIndex);
            // Saved with its start time so LogEndQuestionEvent and LogEndQuestionEvent_Identify
            // can compute duration and reuse this question's name, id and index.
            QuestionStartInfo = new MutableTuple<QuestionStartEvent, DateTime>(questionStartEvent, DateTime.Now);
            LearningAnalyticsService.AddAnalyticsEvent(questionStartEvent);
        }

        public void LogEndQuestionEvent()
        {
            // Fields come from the most recent question start, so two starts without an end
            // between them pair this end with the second start.
            UnitStartFields unitStartFields = base.PopulateUnitStartFields(QuestionStartInfo);
            var questionEndEvent =
                new QuestionEndEvent(unitStartFields.Duration, unitStartFields.UnitName, unitStartFields.UnitUuid, unitStartFields.UnitSequenceIndex);
            LearningAnalyticsService.AddAnalyticsEvent(questionEndEvent);
        }

        public void LogTapEvent(Vector2 position, string objectName, string objectValue, bool isInteractable)
        {
            var tapInteractionEvent = new CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions.
                TapInteractionEvent(position, objectName, isInteractable);
            tapInteractionEvent.SetObjectValue(objectValue);
            LearningAnalyticsService.AddAnalyticsEvent(tapInteractionEvent);
        }

        public void LogDragBeginEvent(Vector2 position, string objectName, string objectValue, bool isInteractable)
        {
            var dragBeginInteractionEvent = new CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions.
                DragBeginInteractionEvent(position, objectName, isInteractable);
            dragBeginInteractionEvent.SetObjectValue(objectValue);
            // Stored so LogDragEndEvent can recover the start position and the elapsed drag time.
            DragBeginInfo = new MutableTuple<CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions.DragBeginInteractionEvent, DateTime>(
                dragBeginInteractionEvent, DateTime.Now);
            LearningAnalyticsService.AddAnalyticsEvent(dragBeginInteractionEvent);
        }

        public void LogDragEndEvent(Vector2 position, string objectName, string destinationObjectName)
        {
            // The start position is rebuilt from the first two components of the begin event's
            // Position, and the duration comes from GetDurationFromTuple on the stored begin pair,
            // so LogDragBeginEvent must have run first.
            var dragEndInteractionEvent = new CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions.DragEndInteractionEvent(position,
                new Vector2(DragBeginInfo.Item1.Position[0], DragBeginInfo.Item1.Position[1]), objectName,
                GetDurationFromTuple(DragBeginInfo));
            dragEndInteractionEvent.SetDestinationObjectName(destinationObjectName);
            LearningAnalyticsService.AddAnalyticsEvent(dragEndInteractionEvent);
        }

        public void LogEndRoundEvent(bool isCorrect, bool usedScaffolding, int attempts)
        {
            UnitStartFields unitStartFields = base.PopulateUnitStartFields(RoundStartInfo);
            var roundEndEvent =
                new RoundEndEvent(unitStartFields.Duration, (isCorrect ? 1 : 0),
                    unitStartFields.UnitName, unitStartFields.UnitUuid, unitStartFields.UnitSequenceIndex);
            roundEndEvent.SetUsedScaffolding(usedScaffolding);
            roundEndEvent.SetAttempts(attempts);
            LearningAnalyticsService.AddAnalyticsEvent(roundEndEvent);
        }
        #endregion

        #region Identify

        public void LogStartRoundEvent_Identify(int roundIndex, object targetValue)
        {
            // The unit name marks this as an identify round. Each round gets a new GUID, and
            // RoundStartInfo keeps the event so LogEndRoundEvent can pair with it.
            var roundStartEvent = new RoundStartEvent("identify_round", Guid.NewGuid().ToString(), roundIndex);
            RoundStartInfo = new MutableTuple<RoundStartEvent, DateTime>(roundStartEvent, DateTime.Now);
            roundStartEvent.SetTargetValue(targetValue);
            LearningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
        }

        public void LogEndQuestionEvent_Identify(int correctAnswers, int wrongAnswers)
        {
            UnitStartFields unitStartFields = base.PopulateUnitStartFields(QuestionStartInfo);
            var questionEndEvent =
                new QuestionEndEvent(unitStartFields.Duration, unitStartFields.UnitName, unitStartFields.UnitUuid, unitStartFields.UnitSequenceIndex);
            // Identify question ends also carry the counts of right and wrong answers as extra
            // fields.
            questionEndEvent.AddField("correct_answers", correctAnswers);
            questionEndEvent.AddField("wrong_answers", wrongAnswers);
            LearningAnalyticsService.AddAnalyticsEvent(questionEndEvent);
        }

        public void LogSubmitEvent_Identify(bool isCorrect, SubmitEvent.EventType submitType)
        {
            // Two events are sent per identify submit: the activity-specific one, then a generic
            // SubmitEvent that passes empty strings for answer and target.
            LearningAnalyticsService.AddAnalyticsEvent(new IdentifySubmitEvent(isCorrect, submitType));
            LearningAnalyticsService.AddAnalyticsEvent(new SubmitEvent(isCorrect, submitType, "", ""));
        }
        #endregion

        #region Build

        public void LogStartRoundEvent_Build(int roundIndex, string targetValue, object possibleChoices)
        {
            // Same as the identify round start, but named build_round and also recording the
            // choices on offer.
            var roundStartEvent = new RoundStartEvent("build_round", Guid.NewGuid().ToString(), roundIndex);
            RoundStartInfo = new MutableTuple<RoundStartEvent, DateTime>(roundStartEvent, DateTime.Now);
            roundStartEvent.SetTargetValue(targetValue);
            roundStartEvent.SetPossibleChoices(possibleChoices);
            LearningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
        }

        public void LogStartQuestionEvent_Build(string unitName, int roundIndex, object targetValue)
        {
            var questionStartEvent = new QuestionStartEvent(unitName, Guid.NewGuid().ToString(), roundIndex);
            // The target is added as an extra field before the event is stored and sent;
            // LogStartQuestionEvent adds no such field.
            questionStartEvent.AddField("target_value", targetValue);
            QuestionStartInfo = new MutableTuple<QuestionStartEvent, DateTime>(questionStartEvent, DateTime.Now);
            LearningAnalyticsService.AddAnalyticsEvent(questionStartEvent);
        }
        public void LogSubmitEvent_Build(bool isCorrect, SubmitEvent.EventType submitType, object answerValue, object targetValue)
        {
            LearningAnalyticsService.AddAnalyticsEvent(new BuildSubmitEvent(isCorrect, submitType, answerValue, targetValue));
            // The generic SubmitEvent is skipped only when the answer is correct and the kind is
            // Correct. For example, true with Correct sends only the build event, while false with
            // Correct, or true with any other kind, sends both.
            var isCorrectSubmit = submitType.Equals(SubmitEvent.EventType.Correct);
            if (!isCorrect || !isCorrectSubmit)
            {
                LearningAnalyticsService.AddAnalyticsEvent(new SubmitEvent(isCorrect, submitType, answerValue, targetValue));
            }
        }

        #endregion

    }
}
