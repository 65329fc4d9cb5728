/*
 * Tracks the player's place in the current level's rounds and serves the active round's data to
 * gameplay. ResetForLevel takes the level payload from the injected game data service, counts its
 * tutorial rounds and sets the round index to -1. After that, TryProceedToNextRound advances the
 * index, and ResetForRound must be called after each advance to load that round's payload. Every
 * Current* property reads that cached round payload, so the properties show stale data until
 * ResetForRound runs. Tutorial and bonus rounds are detected by substrings of the action enum's
 * name.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay.Actions;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData
{
    class PlayerDataService : IPlayerDataService
    {
        [Inject]
        private IGameDataService _gameDataService;

        private LevelDataPayload _currentLevelDataPayload;
        private RoundDataPayload _currentRoundDataPayload;
        /// <summary>
        /// Number of rounds whose action name contains "tutorial", recomputed in ResetForLevel and
        /// subtracted from the raw round index.
        /// </summary>
        private int _tutorialRoundsCountInLevel;

        public int RoundsCountInLevel
        {
            get => _currentLevelDataPayload.Rounds.Length;
        }
        public int CurrentRoundIndex { get; private set; }
        public int CurrentNonTutorialRoundIndex
        {
            // For example, in a level with 2 tutorial rounds, raw index 3 gives 1. The result is
            // negative while a tutorial round is current, and also before the first advance.
            get => CurrentRoundIndex - _tutorialRoundsCountInLevel;
        }
        public string CurrentNonsenseWord => _currentRoundDataPayload.NonsenseWord;
        public string CurrentCorrectWord => _currentRoundDataPayload.CorrectWord;

        /// <summary>
        /// Reads any round of the level by index, independent of the current round; an index
        /// outside Rounds throws.
        /// </summary>
        public string GetCorrectWord(int index)
        {
            return _currentLevelDataPayload.Rounds[index].CorrectWord;
        }

        public Sprite CurrentSprite
        {
            // Looked up on every read using the current correct word, so it follows whichever
            // round ResetForRound last loaded.
            get => _gameDataService.GetCardSprite(CurrentCorrectWord);
        }
        public string[] CurrentChoices => _currentRoundDataPayload.Choices;
        public GameplayActionType CurrentWordActionType => _currentRoundDataPayload.Action;
        public int RoundsWithoutBonus
        {
            get
            {
                // Counts every round whose action is anything other than bonus_card and recomputes
                // on each read; for example, 10 rounds with 2 bonus_card rounds give 8.
                var roundsWithoutBonus = 0;
                foreach (var t in _currentLevelDataPayload.Rounds)
                {
                    if (t.Action != GameplayActionType.bonus_card)
                    {
                        ++roundsWithoutBonus;
                    }
                }
                return roundsWithoutBonus;
            }
        }
        public int Position => _currentRoundDataPayload.Position;
        public string[] CurrentAnswer => _currentRoundDataPayload.Answer;
        public string[] CurrentChoicesWithSlashes
        {
            get
            {
                // Copies into a new array so the payload's own Choices stay unwrapped; each entry
                // becomes "/x/", e.g. "a" becomes "/a/".
                var modifiedChoices = new string[_currentRoundDataPayload.Choices.Length];
                _currentRoundDataPayload.Choices.CopyTo(modifiedChoices, 0);
                for (int i = 0; i < modifiedChoices.Length; i++)
                {
                    modifiedChoices[i] = $"/{modifiedChoices[i]}/";
                }
                return modifiedChoices;
            }
        }
        public string[] CurrentAnswerWithSlashes
        {
            get
            {
                // Same wrapping as CurrentChoicesWithSlashes, applied to a fresh copy of Answer.
                var modifiedChoices = new string[_currentRoundDataPayload.Answer.Length];
                _currentRoundDataPayload.Answer.CopyTo(modifiedChoices, 0);
                for (int i = 0; i < modifiedChoices.Length; i++)
                {
                    modifiedChoices[i] = $"/{modifiedChoices[i]}/";
                }
                return modifiedChoices;
            }
        }

        public void ResetForLevel()
        {
            _currentLevelDataPayload = _gameDataService.LevelDataPayload;
            // Starts at -1 so the first TryProceedToNextRound lands on index 0; calling
            // ResetForRound before that would index -1 and throw.
            CurrentRoundIndex = -1;

            _tutorialRoundsCountInLevel = 0;
            foreach (var t in _currentLevelDataPayload.Rounds)
            {
                // Matches by enum name substring, so every action value whose name contains
                // "tutorial" is counted.
                if (t.Action.ToString().Contains("tutorial"))
                {
                    _tutorialRoundsCountInLevel++;
                }
            }
        }

        public void ResetForRound()
        {
            // Loads the payload at the current index; call it after TryProceedToNextRound, which
            // moves only the index.
            _currentRoundDataPayload = _currentLevelDataPayload.Rounds[CurrentRoundIndex];
        }

        /// <summary>
        /// Both flags test the cached round payload's action name, so they reflect the round last
        /// loaded by ResetForRound.
        /// </summary>
        public bool IsTutorialRound => _currentRoundDataPayload.Action.ToString().Contains("tutorial");

        public bool IsBonusRound => _currentRoundDataPayload.Action.ToString().Contains("bonus");

        public bool DoesNextRoundExist()
        {
            // With 5 rounds, index 4 gives 5 >= 5, so false; an empty level returns false even
            // from -1.
            if (CurrentRoundIndex + 1 >= _currentLevelDataPayload.Rounds.Length)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Advances only when another round exists and leaves the round payload untouched.
        /// </summary>
        public bool TryProceedToNextRound()
        {
            if (!DoesNextRoundExist())
            {
                return false;
            }
            CurrentRoundIndex++;
            return true;
        }
    }
}
