/*
 * Turns Sound Slider round and interaction calls into learning-analytics events and passes them to
 * the injected analytics service. StartRound keeps its event and start time in RoundStartInfo, and
 * EndRound reads that to fill the round-end event, so a round must be started before it is ended.
 * DragBegin also keeps its event and time, in DragBeginInfo, and DragEnd takes the drag's start
 * position and duration from it. Phoneme values are wrapped in slashes before they are attached to
 * tap and drag events.
 */
using CYDAVIK.Mastery.Reading.LearningAnalytics;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.KrakenIoc.Core.V1;
using System;
using UnityEngine;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.Utilities.Collections;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
	internal class SoundSliderLearningAnalyticsReporter : LearningAnalyticsReporterBase, ISoundSliderLearningAnalyticsReporter
	{
		[Inject] private ILearningAnalyticsService _learningAnalyticsService = default;

		public void StartRound(GameRoundType gameRoundType, int roundIndex, object targetValue, object possibleChoices)
		{
			// Each round gets a new random identifier, and the round type is turned into its
			// readable name through the service's lookup.
			var roundStartEvent = new RoundStartEvent(_learningAnalyticsService.ReadableGameRoundTypes[gameRoundType], Guid.NewGuid().ToString(), roundIndex);
			// Stored before the event is logged so that EndRound can derive the duration and unit
			// name, identifier and index from this event and timestamp.
			RoundStartInfo = new MutableTuple<RoundStartEvent, DateTime>(roundStartEvent, DateTime.Now);
			roundStartEvent.SetTargetValue(targetValue);
			roundStartEvent.SetPossibleChoices(possibleChoices);

			_learningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
		}

		public void EndRound(bool isCorrect, bool usedScaffolding, int attempts)
		{
			var unitStartFields = PopulateUnitStartFields(RoundStartInfo);
			// Correctness is sent as 1 or 0 rather than as a bool.
			var endRoundEvent = new RoundEndEvent(unitStartFields.Duration, isCorrect ? 1 : 0, unitStartFields.UnitName, unitStartFields.UnitUuid, unitStartFields.UnitSequenceIndex);
			endRoundEvent.SetUsedScaffolding(usedScaffolding);
			endRoundEvent.SetAttempts(attempts);
			_learningAnalyticsService.AddAnalyticsEvent(endRoundEvent);
		}
		
		/// <summary>
		/// Prompt names get an "IP_" prefix, so "Idle" is logged as "IP_Idle".
		/// </summary>
		public void InactivityPrompt(string promptName, long idleTimeDuration) => 
			_learningAnalyticsService.LogInactivityPrompt($"IP_{promptName}", idleTimeDuration);

		public void Feedback(string feedbackName, int feedbackLevel) => _learningAnalyticsService.LogFeedback(feedbackName, feedbackLevel);

		public void Submit(bool isCorrect, SubmitEvent.EventType eventType, object answerValue, object targetValue) => 
			_learningAnalyticsService.LogSubmit(isCorrect, eventType, answerValue, targetValue);

		public void Tap(Vector2 position, string objectName, string phonemeValue, bool isInteractable)
		{
			var tapInteractionEvent = new TapInteractionEvent(position, objectName, isInteractable);
			// A phoneme "a" is recorded as "/a/".
			tapInteractionEvent.SetObjectValue($"/{phonemeValue}/");
			_learningAnalyticsService.AddAnalyticsEvent(tapInteractionEvent);
		}
		
		public void DragBegin(Vector2 position, string objectName, string phonemeValue, bool isInteractable)
		{
			var tapInteractionEvent = new DragBeginInteractionEvent(position, objectName, isInteractable);
			tapInteractionEvent.SetObjectValue($"/{phonemeValue}/");
			// Kept so that the matching DragEnd can report where the drag started and how long it
			// lasted.
			DragBeginInfo = new MutableTuple<DragBeginInteractionEvent, DateTime>(tapInteractionEvent, DateTime.Now);
			_learningAnalyticsService.AddAnalyticsEvent(tapInteractionEvent);
		}

		public void DragEnd(Vector2 position, string objectName, string phonemeValue, string destinationObjectName)
		{
			// The start position is rebuilt from the first two components of the stored begin
			// event, and the duration comes from the stored begin time, so DragBegin must run
			// before this.
			var tapInteractionEvent = new DragEndInteractionEvent(position, new Vector2(DragBeginInfo.Item1.Position[0], DragBeginInfo.Item1.Position[1]), objectName, GetDurationFromTuple(DragBeginInfo));
			tapInteractionEvent.SetObjectValue($"/{phonemeValue}/");
			tapInteractionEvent.SetDestinationObjectName(destinationObjectName);
			_learningAnalyticsService.AddAnalyticsEvent(tapInteractionEvent);
		}
	}
}
