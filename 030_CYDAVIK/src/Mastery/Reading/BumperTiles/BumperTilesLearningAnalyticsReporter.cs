/*
 * Turns round, question, tap, feedback, submit and inactivity activity into learning-analytics
 * events. StartRound and StartQuestion each create a start event with a fresh GUID and keep it
 * with its start time in RoundStartInfo or QuestionStartInfo from the base class. EndRound and
 * EndQuestion later pass that stored pair to PopulateUnitStartFields to get the duration, name, id
 * and index for the end event. Each end call therefore needs the matching start call to have run
 * first. The remaining methods forward directly to the analytics service.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    internal class BumperTilesLearningAnalyticsReporter : LearningAnalyticsReporterBase, IBumperTilesLearningAnalyticsReporter
    {
        [Inject]
        private ILearningAnalyticsService _learningAnalyticsService;
        /// <summary>
        /// Sequence index given to each question start event; StartRound resets it to 0.
        /// </summary>
        private int _questionIndex;

        public void StartRound(GameRoundType gameRoundType, int roundIndex, object targetValue)
        {
            _questionIndex = 0;
            // The round type must have an entry in ReadableGameRoundTypes, or the dictionary
            // lookup throws.
            string sessionRoundTypeReadable = _learningAnalyticsService.ReadableGameRoundTypes[gameRoundType];
            string roundTypeUuid = Guid.NewGuid().ToString();

            RoundStartEvent roundStartEvent = new RoundStartEvent(sessionRoundTypeReadable, roundTypeUuid, roundIndex);
            // Kept so EndRound can compute the round's duration from this start time.
            RoundStartInfo = new MutableTuple<RoundStartEvent, DateTime>(roundStartEvent, DateTime.Now);

            roundStartEvent.SetTargetValue(targetValue);

            _learningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
        }

        public void StartQuestion()
        {
            var questionStartEvent = new QuestionStartEvent("tap_tile", Guid.NewGuid().ToString(), _questionIndex);
            QuestionStartInfo = new MutableTuple<QuestionStartEvent, DateTime>(questionStartEvent, DateTime.Now);
            LearningAnalyticsService.AddAnalyticsEvent(questionStartEvent);

            // Incremented after the event is built, so the first question of a round is index 0,
            // the next 1, and so on.
            _questionIndex++;
        }

        public void InactivityPrompt(string promptName, long idleTimeDuration)
        {
            // Prefixes the name, so "Tap_all_of_the_tiles_that_have_the_letter_b" is logged as
            // "IP_Tap_all_of_the_tiles_that_have_the_letter_b".
            string inactivityPrompt = "IP_" + promptName;
            _learningAnalyticsService.LogInactivityPrompt(inactivityPrompt, idleTimeDuration);
        }

        public void Feedback(string feedbackName, int feedbackLevel)
        {
            _learningAnalyticsService.LogFeedback(feedbackName, feedbackLevel);
        }

        public void Submit(bool isCorrect, SubmitEvent.EventType eventType, object answerValue, object targetValue)
        {
            _learningAnalyticsService.LogSubmit(isCorrect, eventType, answerValue, targetValue);
        }

        public void Tap(Vector2 position, string objectName, bool isInteractable, string letter = null)
        {
            TapInteractionEvent tapInteractionEvent = new TapInteractionEvent(position, objectName, isInteractable);
            // A letter is attached only when one is given; taps on objects without a letter log
            // just position, name and interactability.
            if(letter != null)
            {
                tapInteractionEvent.SetObjectValue(letter);
            }
            _learningAnalyticsService.AddAnalyticsEvent(tapInteractionEvent);
        }

        public void EndQuestion()
        {
            // Uses the start event stored by the latest StartQuestion, so it measures from that
            // call.
            var unitInfo = PopulateUnitStartFields(QuestionStartInfo);
            var questionEndEvent = new QuestionEndEvent(unitInfo.Duration, unitInfo.UnitName, unitInfo.UnitUuid, unitInfo.UnitSequenceIndex);
            LearningAnalyticsService.AddAnalyticsEvent(questionEndEvent);
        }

        public void EndRound(bool isCorrect, bool usedScaffolding, int attempts)
        {
            var unitInfo = PopulateUnitStartFields(RoundStartInfo);
            // The round result is logged as a number: 1 when correct, 0 otherwise.
            var roundEndEvent = new RoundEndEvent(unitInfo.Duration, isCorrect ? 1 : 0, unitInfo.UnitName, unitInfo.UnitUuid, unitInfo.UnitSequenceIndex);
            roundEndEvent.SetUsedScaffolding(usedScaffolding);
            roundEndEvent.SetAttempts(attempts);
            _learningAnalyticsService.AddAnalyticsEvent(roundEndEvent);
        }
    }
}
