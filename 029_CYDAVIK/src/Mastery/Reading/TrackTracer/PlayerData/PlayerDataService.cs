/*
 * Tracks which round of the current level is active, reading level data from the injected game
 * data service.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.TrackTracer.GameData;

namespace CYDAVIK.Mastery.Reading.TrackTracer.PlayerData
{
    internal class PlayerDataService : IPlayerDataService
    {
        #region Inject
        [Inject]
        private IGameDataService _gameDataService;
        #endregion

        #region Private Variables
        private LevelDataPayload _currentLevelDataPayload;
        private RoundDataPayload _currentRoundDataPayload;
        #endregion

        #region Public Variables
        public int CurrentRoundIndex { get; private set; }
        public int RoundsCountInLevel => _currentLevelDataPayload.Rounds.Length;
        #endregion

        #region Public Functions
        /// <summary>
        /// Index -1 means no round yet: TryProceedToNextRound must run before ResetForRound, or
        /// Rounds[-1] throws; RoundsCountInLevel also needs this call first.
        /// </summary>
        public void ResetForLevel()
        {
            _currentLevelDataPayload = _gameDataService.LevelDataPayload;
            CurrentRoundIndex = -1;
        }

        public void ResetForRound()
        {
            _currentRoundDataPayload = _currentLevelDataPayload.Rounds[CurrentRoundIndex];
        }

        /// <summary>
        /// With 3 rounds: at index 2, 2+1&gt;=3 gives false; at -1 on an empty Rounds array,
        /// 0&gt;=0 gives false, so no round can start.
        /// </summary>
        public bool DoesNextRoundExist()
        {
            if (CurrentRoundIndex + 1 >= _currentLevelDataPayload.Rounds.Length)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Leaves the index unchanged when no round follows, so callers can loop until it returns
        /// false.
        /// </summary>
        public bool TryProceedToNextRound()
        {
            if (!DoesNextRoundExist()) { return false; }

            CurrentRoundIndex += 1;
            return true;
        }
        #endregion
    }
}
