/*
 * Turns WordBird Two gameplay moments into learning analytics events: taps, drags, answer changes,
 * feedback, round start and end, inactivity prompts and submissions. Most methods build an event,
 * fill its optional fields and pass it to the injected analytics service; inactivity prompts and
 * submits use dedicated logging calls instead. Drag and round timing depend on state kept between
 * calls: DragBegin and StartRound store their event with the current time, and DragEnd and
 * EndRound read it back, so each end call expects its begin call to have run first.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.LearningAnalytics;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.Actions;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Inactivity;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo
{
    internal class WordBirdLearningAnalyticsReporter : LearningAnalyticsReporterBase, IWordBirdLearningAnalyticsReporter
    {
        [Inject]
        private ILearningAnalyticsService _learningAnalyticsService;

        [Inject]
        private IWordBirdInactivityService _inactivityService;

        public void Tap(Vector2 position, string objectName, bool isInteractable, string word = null)
        {
            TapInteractionEvent tapInteractionEvent = new TapInteractionEvent(position, objectName, isInteractable);

            // The word is attached only when one is given; with a null word the event's object
            // value is left unset.
            if (word != null)
            {
                tapInteractionEvent.SetObjectValue(word);
            }

            _learningAnalyticsService.AddAnalyticsEvent(tapInteractionEvent);
        }

        public void DragBegin(Vector2 position, string objectName, string word, bool isInteractable)
        {
            DragBeginInteractionEvent dragBeginInteractionEvent = new DragBeginInteractionEvent(position, objectName, isInteractable);
            dragBeginInteractionEvent.SetObjectValue(word);

            // Stores the begin event with the local time so DragEnd can recover the start position
            // and the drag duration.
            DragBeginInfo = new Reading.Utilities.Collections.MutableTuple<DragBeginInteractionEvent, DateTime>(dragBeginInteractionEvent, DateTime.Now);

            _learningAnalyticsService.AddAnalyticsEvent(dragBeginInteractionEvent);
        }

        public void DragEnd(Vector2 position, string objectName, string word, string destinationObjectName)
        {
            // The start position is rebuilt from the first two components of the stored begin
            // event's position, and the duration comes from the stored begin time.
            DragEndInteractionEvent dragEndInteractionEvent = new DragEndInteractionEvent(position, new Vector2(DragBeginInfo.Item1.Position[0], DragBeginInfo.Item1.Position[1]), objectName, GetDurationFromTuple(DragBeginInfo));
            dragEndInteractionEvent.SetObjectValue(word);
            dragEndInteractionEvent.SetDestinationObjectName(destinationObjectName);

            _learningAnalyticsService.AddAnalyticsEvent(dragEndInteractionEvent);
        }

        public void AnswerChange(AnswerChangeEvent.EventType eventType, string selectedValue, string dropzoneName, string dropzoneValue, string[] answerValue)
        {
            AnswerChangeEvent answerChangeEvent = new AnswerChangeEvent(eventType, selectedValue, answerValue);
            answerChangeEvent.SetAnswerDropzone(dropzoneName);
            answerChangeEvent.SetAnswerDropzoneValue(dropzoneValue);

            _learningAnalyticsService.AddAnalyticsEvent(answerChangeEvent);
        }

        public void Feedback(string name, int numAttempts)
        {
            // The name is sent with a WAF_ prefix; for example, Feedback("retry", 2) logs
            // WAF_retry with 2 attempts.
            FeedbackEvent feedbackEvent = new FeedbackEvent($"WAF_{name}", numAttempts);
            _learningAnalyticsService.AddAnalyticsEvent(feedbackEvent);
        }

        public void StartRound(int roundIndex, RoundDataPayload data)
        {
            // Only the tutorial_build and Unknown actions map to CvcBuildingTutorial; any other
            // action uses the readable name of GameRoundType.Unknown.
            GameRoundType gameRoundType = GameRoundType.Unknown;
            if (data.Action == GameplayActionType.tutorial_build || data.Action == GameplayActionType.Unknown)
            {
                gameRoundType = GameRoundType.CvcBuildingTutorial;
            }

            string readableGameRoundType = _learningAnalyticsService.ReadableGameRoundTypes[gameRoundType];

            var roundStartEvent = new RoundStartEvent(readableGameRoundType, Guid.NewGuid().ToString(),
                    roundIndex);

            // Stored so EndRound can derive the round duration and identifiers. The event is still
            // filled in below before it is sent.
            RoundStartInfo = new Reading.Utilities.Collections.MutableTuple<RoundStartEvent, DateTime>(roundStartEvent, DateTime.Now);

            // The tray is reported for isolate rounds and for the Unknown action.
            if (data.Action == GameplayActionType.isolate || data.Action == GameplayActionType.Unknown)
            {
                List<string> tiles = new List<string>();

                foreach (WordBirdTileData tile in data.Tray)
                {
                    // A null tray slot becomes an empty string so positions stay aligned; for
                    // example, a tray of A, null, T gives "A", "", "T".
                    if (tile != null) tiles.Add(tile.Letter);
                    else tiles.Add("");
                }

                roundStartEvent.SetShownValue(tiles);
            }

            // Bonus card rounds report the action name as their target and list no choices; every
            // other round reports its word and each choice letter.
            if (data.Action != GameplayActionType.bonus_card)
            {
                roundStartEvent.SetTargetValue(data.Word);

                List<string> choices = new List<string>();
                foreach (WordBirdTileData tile in data.Choices)
                    choices.Add(tile.Letter);

                roundStartEvent.SetPossibleChoices(choices);
            }
            else roundStartEvent.SetTargetValue(GameplayActionType.bonus_card.ToString());

            _learningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
        }

        public void EndRound(int score, int numAttempts, bool didTriggerWafb)
        {
            // The duration, unit name, id and index come from the info stored by the most recent
            // StartRound.
            UnitStartFields unitStartFields = PopulateUnitStartFields(RoundStartInfo);

            var roundEndEvent =
                    new RoundEndEvent(unitStartFields.Duration, score, unitStartFields.UnitName, unitStartFields.UnitUuid,
                    unitStartFields.UnitSequenceIndex);
            roundEndEvent.SetAttempts(numAttempts);
            roundEndEvent.SetUsedScaffolding(didTriggerWafb);

            _learningAnalyticsService.AddAnalyticsEvent(roundEndEvent);
        }

        public void InactivityPrompt(string promptName)
        {
            // Prompt names get an IP_ prefix and are logged with the inactivity service's current
            // timer value.
            _learningAnalyticsService.LogInactivityPrompt($"IP_{promptName}", _inactivityService.InactivityTimer);
        }

        public void Submit(bool isCorrect, SubmitEvent.EventType eventType, string[] answerValues, string targetValue)
        {
            // Passes the arguments unchanged to the analytics service's submit logging.
            _learningAnalyticsService.LogSubmit(isCorrect, eventType, answerValues, targetValue);
        }
    }
}
