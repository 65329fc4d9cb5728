/*
 * Holds the level and round data for the current play session and answers queries about them.
 * ResetForLevel takes the level payload from the game data service, counts its tutorial rounds and
 * sets the round index to -1. TryProceedToNextRound then advances the index, and ResetForRound
 * selects that round's payload. The Current* properties read the selected round, while the indexed
 * accessors read any round of the level. Calls must follow that order: ResetForRound at index -1
 * would index the array out of range.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Mastery.Reading.SlimeTime.Gameplay.Actions;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PlayerData
{
    internal class PlayerDataService : IPlayerDataService
    {
        #region DI

        [Inject] private IGameDataService _gameDataService;

        #endregion
        
        #region Fields

        /// <summary>
        /// Set only by ResetForLevel; until then every property that reads it throws a null
        /// reference.
        /// </summary>
        private LevelDataPayload _currentLevelDataPayload;
        /// <summary>
        /// Set only by ResetForRound; the Current* properties read stale data until it is called
        /// for the new index.
        /// </summary>
        private RoundDataPayload _currentRoundDataPayload;
        private int _boxPosition;
        private string[] _prefilledLetters;
        private string[] _correctLetters;
        /// <summary>
        /// Counts every round whose action name contains "tutorial", wherever that round sits in
        /// the level.
        /// </summary>
        private int _tutorialRoundsCountInLevel;

        #endregion
        
        #region Properties

        public int RoundsCountInLevel => _currentLevelDataPayload.Rounds.Length;
        public int CurrentRoundIndex { get; private set; }
        /// <summary>
        /// Example: with 2 tutorial rounds and CurrentRoundIndex 3, this gives 1. The count covers
        /// the whole level, so tutorial rounds placed after the current index are subtracted too.
        /// </summary>
        public int CurrentNonTutorialRoundIndex => CurrentRoundIndex - _tutorialRoundsCountInLevel;
        public GameplayActionType CurrentActionType => _currentRoundDataPayload.Action;
        public string AnchorWord(int index) => _currentLevelDataPayload.Rounds[index].AnchorWord;
        public string CurrentAnchorWord => _currentRoundDataPayload.AnchorWord;
        public string CurrentTargetWord => _currentRoundDataPayload.TargetWord;
        public string TargetWord(int index) => _currentLevelDataPayload.Rounds[index].TargetWord;
        public bool CurrentWordMatches => _currentRoundDataPayload.Matches;
        public bool WordMatches(int index) => _currentLevelDataPayload.Rounds[index].Matches;
        public List<List<string>> RhymePairs(int index) => _currentLevelDataPayload.Rounds[index].RhymePairs;
        public List<List<string>> CurrentRhymePairs => _currentRoundDataPayload.RhymePairs;
        public string CurrentDistractor =>  _currentRoundDataPayload.Distractor;
        public string Distractor(int index) => _currentLevelDataPayload.Rounds[index].Distractor;
        
        /// <summary>
        /// Classifies the level by the action of round 0 only. A level with no rounds throws here,
        /// and a level whose first action is in none of the three lists reports false for all of
        /// them.
        /// </summary>
        public bool IsLevelOneGame => (_currentLevelDataPayload.Rounds[0].Action == GameplayActionType.send_to_box ||
                                _currentLevelDataPayload.Rounds[0].Action == GameplayActionType.tutorial_rhyming ||
                                _currentLevelDataPayload.Rounds[0].Action == GameplayActionType.alliteration ||
                                _currentLevelDataPayload.Rounds[0].Action == GameplayActionType.tutorial_alliteration);
        public bool IsLevelTwoGame => _currentLevelDataPayload.Rounds[0].Action == GameplayActionType.sort_alliteration ||
                                _currentLevelDataPayload.Rounds[0].Action == GameplayActionType.sort_rhyming;
        public bool IsBossGame => _currentLevelDataPayload.Rounds[0].Action == GameplayActionType.boss_sort_alliteration ||
                                _currentLevelDataPayload.Rounds[0].Action == GameplayActionType.boss_sort_rhyming;
        
        /// <summary>
        /// These flags test the enum name as a substring, so any action whose name includes the
        /// word counts. For example, boss_sort_rhyming counts as rhyming.
        /// </summary>
        public bool IsAlliterationRound => CurrentActionType.ToString().Contains("alliteration");
        public bool IsRhymingRound => CurrentActionType.ToString().Contains("rhyming");
        /// <summary>
        /// Counts the rounds whose action is exactly bonus_card. Example: 5 rounds including one
        /// bonus_card gives 4. This is stricter than IsBonusRound, which matches any name
        /// containing "bonus".
        /// </summary>
        public int RoundsWithoutBonus
        {
            get
            {
                var roundsWithoutBonus = 0;
                foreach (var _ in _currentLevelDataPayload.Rounds.Where(_ => _.Action != GameplayActionType.bonus_card))
                {
                    roundsWithoutBonus++;
                }
                return roundsWithoutBonus;
            }
        }

        public bool IsTutorialRound => CurrentActionType.ToString().Contains("tutorial");
        public bool IsBonusRound => CurrentActionType.ToString().Contains("bonus");
        
        #endregion

        #region Methods

        public void ResetForLevel()
        {
            _currentLevelDataPayload = _gameDataService.LevelDataPayload;
            // At -1, the first TryProceedToNextRound moves to round 0.
            CurrentRoundIndex = -1;
            _tutorialRoundsCountInLevel = 0;
            foreach (var round in _currentLevelDataPayload.Rounds)
            {
                if (round.Action.ToString().Contains("tutorial"))
                {
                    _tutorialRoundsCountInLevel++;
                }
            }
        }

        public void ResetForRound()
        {
            // Requires CurrentRoundIndex to be between 0 and Rounds.Length - 1, which means a
            // successful TryProceedToNextRound must come first.
            _currentRoundDataPayload = _currentLevelDataPayload.Rounds[CurrentRoundIndex];
        }

        public bool DoesNextRoundExist()
        {
            // Example: with 3 rounds, index 1 gives true and index 2 gives false. At index -1 an
            // empty level gives false.
            if (CurrentRoundIndex + 1 >= _currentLevelDataPayload.Rounds.Length)
            {
                return false;
            }

            return true;
        }

        public bool TryProceedToNextRound()
        {
            if (!DoesNextRoundExist())
            {
                return false;
            }

            // Only the index moves; ResetForRound must still be called to load the new round's
            // payload.
            CurrentRoundIndex++;
            return true;
        }

        #endregion
    }
}
