/*
 * Declares scoring for a level. It counts wrong attempts per round, keeps the level score and
 * end-of-activity data, and records attempts, with AddAttempt and round-data population returning
 * promises and resets per level and round.
 */
using System.Collections.Generic;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.WordBird.GameData;

namespace CYDAVIK.Mastery.Reading.WordBird.PlayerData
{
	internal interface IScoreService
	{
		int RoundWrongAttemptsCount { get; }
		int LevelScore { get; }
		List<WordBirdEndActivityDataPayload> EndActivityData { get; }
		void ResetForLevel();
		bool HasPlayerPassedLevel();
		void ResetForRound();
		void AddAnswered(WordBirdAttemptDataPayload attemptDataPayload);
		void AddWrongAttempt();
		bool AreTooManyWrongAttempts();
		bool IsPerfectAnswer();
		IPromise AddAttempt(WordBirdAttemptDataPayload attemptDataPayload);
		IPromise PopulateEndActivityRoundData();
	}
}
