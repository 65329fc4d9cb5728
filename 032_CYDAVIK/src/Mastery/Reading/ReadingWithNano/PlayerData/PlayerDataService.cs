/*
 * Walks the rounds of the level payload taken from the game data service. ResetForLevel must come
 * first; TryProceedToNextRound then advances the index, and ResetForRound loads the round at that
 * index.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameData;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.PlayerData
{
    /// <summary>
    /// This class represents data related to the current Player playing. It holds data such as current round, current level etc
    /// </summary>
    internal class PlayerDataService : IPlayerDataService
    {
        [Inject] private IGameDataService _gameDataService;

        public int RoundsCountInLevel
        {
            // Reading this before ResetForLevel has run would dereference an unset payload.
            get { return _currentLevelDataPayload.Rounds.Length; }
        }

        public int CurrentRoundIndex { get; private set; }

        private LevelDataPayload _currentLevelDataPayload;
        private RoundDataPayload _currentRoundDataPayload;

        public void ResetForLevel()
        {
            _currentLevelDataPayload = _gameDataService.LevelDataPayload;
            // Starting at -1 means the first TryProceedToNextRound moves to round 0.
            CurrentRoundIndex = -1;
        }

        public void ResetForRound()
        {
            // Call this only after TryProceedToNextRound has succeeded, since index -1 is not a
            // valid array index.
            _currentRoundDataPayload = _currentLevelDataPayload.Rounds[CurrentRoundIndex];
        }

        public bool DoesNextRoundExist()
        {
            // For example, with 3 rounds and index 2, 3 >= 3 gives false; with index -1 it is true
            // whenever any round exists.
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

            CurrentRoundIndex++;

            return true;
        }
    }
}
