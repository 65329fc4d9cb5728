using CYDAVIK.TemplatesGameLogic.Utilities;
using System;
using System.Collections.Generic;

namespace CYDAVIK.TemplatesGameLogic.API.RoundTracker
{
    public class RoundTrackerCounter
    {
        #region Members

        private int                 _currentRound;
        private List<string>        _rounds;

        #endregion //Members

        #region Methods

        public void Setup(List<string> rounds)
        {
            _rounds = rounds;
            _currentRound = 0;
        }

        public void SetRound(int round)
        {
            // The round is clamped into 0..Count-1; with rounds 0..4, 7 becomes 4 and -2 becomes
            // 0.
            _currentRound = Math.Max(0, Math.Min(round, _rounds.Count - 1));
        }

        public int GetPlayableRounds()
        {
            return _rounds.FindAll(RoundUtilities.IsPlayableRound).Count;
        }

        /// <summary>
        /// Gets the current round factored by the round controllers that should count
        /// </summary>
        /// <returns>The count of the round factored by rounds that should be shown on the round tracker. (-1 if the round does not count)</returns>
        public int GetRoundFactoredByPlayableRoundCount()
        {
            // Starts from the round index and subtracts each earlier round that does not count;
            // with types [intro, play, play] round 2 gives 1.
            var count = _currentRound;

            for (var i = 0; i <= _currentRound; ++i)
            {
                if (!RoundUtilities.IsPlayableRound(_rounds[i]))
                {
                    if (i == _currentRound) //Current round does not count.
                    {
                        // A non-counting current round gives -1 so callers can skip updating the
                        // tracker.
                        return -1;
                    }

                    --count;
                }
            }

            return count;
        }

        #endregion //Methods
    }
} //namespace CYDAVIK.TemplatesGameLogic.API.RoundTracker
