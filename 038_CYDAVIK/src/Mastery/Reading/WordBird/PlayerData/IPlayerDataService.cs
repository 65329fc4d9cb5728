/*
 * Declares the round data for a level. This includes round count and index, the correct word,
 * letters, prefilled letters and distractors, and the current action type with flags derived from
 * it. It offers resets per level and per round, and TryProceedToNextRound, which returns whether
 * it advanced.
 */
using CYDAVIK.Mastery.Reading.WordBird.Gameplay.Actions;

namespace CYDAVIK.Mastery.Reading.WordBird.PlayerData
{
	internal interface IPlayerDataService
	{
		int RoundsCountInLevel { get; }

		int CurrentRoundIndex { get; }

		string CurrentCorrectWord { get; }

		string CorrectWord(int index);

		GameplayActionType CurrentActionType { get; }

		int Position { get; }

		string[] Distractors { get; }

		string[] Letters { get; }
		
		string Letter { get; }
		
		string[] PrefilledLetters { get; }

		string[] CorrectLetters { get; }

		bool IsTutorialRound { get; }
		
		bool IsBonusRound { get; }
		bool IsIsolateGame { get; }
  		bool IsReadGame { get; }
     		bool IsBuildGame { get; }

		void ResetForLevel();
		void ResetForRound();

		bool DoesNextRoundExist();
		bool TryProceedToNextRound();
		
		int RoundsWithoutBonus { get; }
		int NumOfTilesNeededThisRound();
		bool AreThereAnyDoubleLetters();
	}
}
