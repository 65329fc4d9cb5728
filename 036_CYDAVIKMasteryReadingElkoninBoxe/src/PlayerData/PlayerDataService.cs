/*
 * Tracks the player's place in the level data held by IGameDataService: which round is current,
 * and that round's word, answer, tutorial action, position and card sprite. ResetForLevel takes
 * the level payload and sets the round index to -1, so TryProceedToNextRound must be called before
 * ResetForRound, which loads that round and builds its options. Most round properties read the
 * round payload loaded by the last ResetForRound.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies;
using CYDAVIK.Mastery.Reading.Utilities;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.PlayerData
{
    internal class PlayerDataService : IPlayerDataService
    {
        public int RoundsCountInLevel
        {
            get
            {
                return _currentLevelDataPayload.Rounds.Length;
            }
        }

        public int CurrentRoundIndex { get; private set; }
        /// <summary>
        /// Counts rounds after the tutorial ones; e.g. with 2 tutorial rounds, round index 3 gives
        /// 1, while round index 0 gives -2.
        /// </summary>
        public int CurrentNonTutorialRoundIndex
        {
            get
            {
                return CurrentRoundIndex - _tutorialRoundsCountInLevel;
            }
        }

        public string CurrentWord
        {
            get
            {
                return _currentRoundDataPayload.WordId;
            }
        }

        public TutorialStrategyType CurrentWordTutorialType
        {
            get
            {
                return _currentRoundDataPayload.Action;
            }
        }

        public int Position
        {
            get
            {
                return _currentRoundDataPayload.Position;
            }
        }

        /// <summary>
        /// Looked up from the game data service on each read, keyed by the current word.
        /// </summary>
        public Sprite CurrentSprite
        {
            get
            {
                return _gameDataService.GetCardSprite(CurrentWord);
            }
        }

        public string[] CurrentOptions { get; private set; }

        public string[] CurrentAnswer
        {
            get
            {
                return _currentRoundDataPayload.Answer;
            }
        }

        [Inject] private IGameDataService _gameDataService;

        private LevelDataPayload _currentLevelDataPayload;
        private RoundDataPayload _currentRoundDataPayload;

        private int _tutorialRoundsCountInLevel;

        public void ResetForLevel()
        {
            _currentLevelDataPayload = _gameDataService.LevelDataPayload;
            CurrentRoundIndex = -1;

            _tutorialRoundsCountInLevel = 0;
            // A round counts as tutorial when its Action name contains lowercase "tutorial"; the
            // check is case-sensitive.
            foreach(var round in _currentLevelDataPayload.Rounds)
            {
                if(round.Action.ToString().Contains("tutorial"))
                {
                    _tutorialRoundsCountInLevel++;
                }
            }
        }

        public void ResetForRound()
        {
            _currentRoundDataPayload = _currentLevelDataPayload.Rounds[CurrentRoundIndex];

            // The options start as a copy of the answer, so the shuffle does not reorder the
            // answer array itself.
            CurrentOptions = new string[CurrentAnswer.Length];
            Array.Copy(CurrentAnswer, CurrentOptions, CurrentAnswer.Length);

            CollectionUtilities.ShuffleAvoidOrder(CurrentOptions, CurrentAnswer);
        }

        public bool DoesNextRoundExist()
        {
            // E.g. with 5 rounds, index 4 has no next round; after ResetForLevel, index -1 still
            // has round 0 next.
            if(CurrentRoundIndex + 1 >= _currentLevelDataPayload.Rounds.Length)
            {
                return false;
            }

            return true;
        }

        public bool TryProceedToNextRound()
        {
            if(!DoesNextRoundExist())
            {
                return false;
            }

            CurrentRoundIndex++;
            return true;
        }
    }
}
