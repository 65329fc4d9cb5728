/*
 * Declares the player-data contract for a level. It gives the level's round count and current
 * round index, the round's action type and kind flags, and each round's anchor, target,
 * distractor, match flag and rhyme pairs, both for the current round and by index.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.SlimeTime.Gameplay.Actions;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PlayerData
{
    internal interface IPlayerDataService
    {
        int RoundsCountInLevel { get; }
        int CurrentRoundIndex { get; }
        GameplayActionType CurrentActionType { get; }
        bool IsTutorialRound { get; }
        bool IsBonusRound { get; }
        void ResetForLevel();
        void ResetForRound();
        bool DoesNextRoundExist();
        /// <summary>
        /// Returns a bool, so a caller can tell whether the move to the next round happened.
        /// </summary>
        bool TryProceedToNextRound();

        
        int RoundsWithoutBonus { get; }
        //  rounds
        string CurrentAnchorWord { get; }
        string AnchorWord(int index);
        // round
        string CurrentTargetWord { get; }
        string TargetWord(int index);

        // setup for two rounds
        bool CurrentWordMatches { get; }
        bool WordMatches(int index);

        // round
        string CurrentDistractor { get; }
        string Distractor(int index);
        
        // alert, multiple pairs
        List<List<string>> RhymePairs(int index);
        // round
        List<List<string>> CurrentRhymePairs { get; }

        /// <summary>
        /// Level one, level two and boss are separate bool flags rather than one value.
        /// </summary>
        bool IsLevelOneGame { get; }
        bool IsLevelTwoGame { get; }

        bool IsBossGame { get; }

        bool IsAlliterationRound { get; }
        
        bool IsRhymingRound { get; }
    }
}
