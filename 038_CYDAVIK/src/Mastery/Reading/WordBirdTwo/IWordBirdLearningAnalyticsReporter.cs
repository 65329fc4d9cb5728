/*
 * Declares the reporter that turns taps, drags, answer changes, feedback, round starts and ends,
 * inactivity prompts and submits into learning events. Input events carry screen positions and
 * object names.
 */
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using UnityEngine;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo
{
	internal interface IWordBirdLearningAnalyticsReporter
	{
		/// <summary>
		/// word is optional and null by default.
		/// </summary>
		void Tap(Vector2 position, string objectName, bool isInteractable, string word = null);
		void DragBegin(Vector2 position, string objectName, string word, bool isInteractable);
		void DragEnd(Vector2 position, string objectName, string word, string destinationObjectName);
		void AnswerChange(AnswerChangeEvent.EventType eventType, string selectedValue, string dropzoneName, string dropzoneValue, string[] answerValue);
		void Feedback(string name, int numAttempts);
		void StartRound(int roundIndex, RoundDataPayload data);
		void EndRound(int score, int numAttempts, bool didTriggerWafb);
		void InactivityPrompt(string promptName);
		void Submit(bool isCorrect, SubmitEvent.EventType eventType, string[] answerValues, string targetValue);
	}
}
