/*
 * Declares the player data service for moving through a level's rounds. It exposes the current
 * round's words, sprite, choices and answer in plain and with-slashes forms, along with its action
 * type and position. It also has reset calls per level and per round, a DoesNextRoundExist check,
 * and TryProceedToNextRound, which returns a bool.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay.Actions;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData
{
    internal interface IPlayerDataService
    {
        int RoundsCountInLevel { get; }
        int CurrentRoundIndex { get; }
        string CurrentNonsenseWord { get; }
        string CurrentCorrectWord { get; }
        Sprite CurrentSprite { get; }
        string[] CurrentChoices { get; }
        string[] CurrentAnswer { get; }
        string[] CurrentChoicesWithSlashes { get; }
        string[] CurrentAnswerWithSlashes { get; }
        string GetCorrectWord(int index);
        GameplayActionType CurrentWordActionType { get; }
        int Position { get; }
        void ResetForLevel();
        void ResetForRound();
        bool DoesNextRoundExist();
        bool TryProceedToNextRound();
        int RoundsWithoutBonus { get; }
        bool IsTutorialRound { get; }
        bool IsBonusRound { get; }
    }
}
