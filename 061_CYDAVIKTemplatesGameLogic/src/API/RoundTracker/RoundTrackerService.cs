/*
 * Keeps a round tracker view in step with the runtime round list. Initialize builds a counter from
 * each round's controller type, puts the view on round 0 and sets its round count to the number of
 * playable rounds. SetRound, GetPlayableRound and AnimateRound turn the raw round index into a
 * position among playable rounds, where -1 means the current round does not count and the view is
 * left alone. Initialize must run first because the others use the counter it creates;
 * DeInitialize only drops the view.
 */
using CYDAVIK.TemplatesGameLogic.Views.Template.RoundTracker;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using Cysharp.Threading.Tasks;
using System.Linq;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesGameLogic.API.RoundTracker
{
    public class RoundTrackerService
    {
        #region Members

        private RoundTrackerView _roundTrackerView = null;

        private IRuntimeDataService _runtimeDataService;
        private RoundTrackerCounter _roundTrackerCounter;

        #endregion

        #region Methods

        [Inject]
        private void InjectDependencies(IRuntimeDataService runtimeDataService)
        {
            _runtimeDataService = runtimeDataService;
        }

        public void Initialize(RoundTrackerView roundTrackerView)
        {
            _roundTrackerView = roundTrackerView;
            _roundTrackerCounter = new RoundTrackerCounter();

            // Only each round's controller type string is kept, in round order; the counter judges
            // playability from these.
            var roundTypes = _runtimeDataService.RuntimeData.Rounds.Select((r) => { return r.RoundControllerType; }).ToList();
            _roundTrackerCounter.Setup(roundTypes);

            _roundTrackerView.Init();
            _roundTrackerView.Round = 0;

            _roundTrackerView.RoundCount = _roundTrackerCounter.GetPlayableRounds();
        }

        public void DeInitialize()
        {
            _roundTrackerView = null;
        }

        public void SetRound(int round)
        {
            _roundTrackerCounter.SetRound(round);
            // The counter clamps the index, then subtracts each non-playable round before it; e.g.
            // types [playable, non-playable, playable] with round 2 give 1.
            var roundToShow = _roundTrackerCounter.GetRoundFactoredByPlayableRoundCount();

            // When the current round does not count, the view keeps the last value it showed.
            if (_roundTrackerView != null && roundToShow != -1)
            {
                _roundTrackerView.Round = roundToShow;
            }
        }

        public int GetPlayableRound()
        {
            return _roundTrackerCounter.GetRoundFactoredByPlayableRoundCount();
        }

        /// <summary>
        /// Animates the round tracker token to it's new position
        /// </summary>
        /// <returns>Returns an async task</returns>
        public async UniTask AnimateRound()
        {
            var roundToShow = _roundTrackerCounter.GetRoundFactoredByPlayableRoundCount();

            if (roundToShow == -1)
            {
                return;
            }

            if (_roundTrackerView != null)
            {
                await _roundTrackerView.AnimateRound();
            }
        }

        #endregion
    }
} // CYDAVIK.TemplatesGameLogic.API.RoundTracker
