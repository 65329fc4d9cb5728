/*
 * Plays the configured rounds in order, one at a time. PlayNextRound plays the round at the
 * current index and, when it resolves, advances the index and calls itself until the last round
 * finishes. PlayRound picks the round class from RoundType, takes the next tile material from a
 * shuffled pool, injects and sets up the round, then plays it. The pool is a shuffled copy of all
 * names, drawn from the front and refilled and reshuffled once empty. Setup must run before
 * PlayNextRound.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Utilities;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class PhonicsAssessmentRoundManager : IPhonicsAssessmentRoundManager
    {
        /// <summary>
        /// Fills each new round's [Inject] fields, including its wait service, before Setup runs.
        /// </summary>
        [Inject] private IInjector _injector;
        
        private IPhonicsAssessmentTool _phonicsAssessmentTool;
        private List<PhonicsAssessmentToolRoundData> _allRoundsData;
        private List<string> _allTileMaterialNames = new List<string>();
        /// <summary>
        /// The names not yet used in the current pass; index 0 is the next one handed out.
        /// </summary>
        private List<string> _remainingTileMaterialNames = new List<string>();
        
        private int _currentRoundIndex;
        private IPhonicsAssessmentRound _currentRound;
        private string _currentRoundTileMaterialName;

        /// <summary>
        /// The material names are copied, so later changes to the caller's list do not affect the
        /// pool. The round data list is stored by reference. The index restarts at 0.
        /// </summary>
        public void Setup(IPhonicsAssessmentTool phonicsAssessmentTool, List<PhonicsAssessmentToolRoundData> roundData, 
            List<string> tileMaterialNames)
        {
            _phonicsAssessmentTool = phonicsAssessmentTool;
            _allRoundsData = roundData;
            _currentRoundIndex = 0;
            
            _allTileMaterialNames = new List<string>(tileMaterialNames);
            _remainingTileMaterialNames = new List<string>(_allTileMaterialNames);
            CollectionUtilities.Shuffle(_remainingTileMaterialNames);
        }

        /// <summary>
        /// For three rounds, indices 0, 1 and 2 play in turn. After index 2, the check 2 &lt; 2
        /// fails, so the chain resolves. Play starts from whatever CurrentRoundIndex holds, since
        /// it has a public setter.
        /// </summary>
        public IPromise PlayNextRound()
        {
            return PlayRound().Chain(()=>
            {
                if (_currentRoundIndex < _allRoundsData.Count - 1)
                {
                    _currentRoundIndex++;
                    return PlayNextRound();
                }
                
                return Promises.V1.Core.Promise.Resolved();
            });
        }

        private IPromise PlayRound()
        {
            PhonicsAssessmentToolRoundData roundData = _allRoundsData[_currentRoundIndex];

            // A RoundType with no case here throws before any material is taken from the pool.
            switch (roundData.RoundType)
            {
                case RoundType.IsolateTheLetter:
                    _currentRound = new PhonicsAssessmentRoundIsolateTheLetter();
                    break;
                case RoundType.BuildAWord:
                    _currentRound = new PhonicsAssessmentRoundBuildAWord();
                    break;
                case RoundType.FindTheWord:
                    _currentRound = new PhonicsAssessmentRoundFindTheWord();
                    break;
                default:
                    throw new Exception("You need to implement this round type still: " + roundData.RoundType.ToString());
            }

            // Refilling only when empty means every name is used once per pass. With names A and B
            // and three rounds, rounds 1 and 2 use a shuffle of A and B, and round 3 starts a new
            // shuffle. That can repeat the name round 2 used.
            if (_remainingTileMaterialNames.Count == 0)
            {
                _remainingTileMaterialNames = new List<string>(_allTileMaterialNames);
                CollectionUtilities.Shuffle(_remainingTileMaterialNames);
            }

            _currentRoundTileMaterialName = _remainingTileMaterialNames[0];
            _remainingTileMaterialNames.RemoveAt(0);
            
            // Injection must come before Setup and Play, because the round's timed waits use the
            // injected service.
            _injector.Inject(_currentRound);
            // CurrentRoundData reads the same index as roundData above, so both refer to one
            // entry.
            _currentRound.Setup(_phonicsAssessmentTool, CurrentRoundData, _currentRoundTileMaterialName);
            return _currentRound.Play();
        }
        
        public IPhonicsAssessmentRound CurrentRound
        {
            get { return _currentRound; }
        }

        public PhonicsAssessmentToolRoundData CurrentRoundData
        {
            get { return _allRoundsData[_currentRoundIndex]; }
        }

        public int CurrentRoundIndex
        {
            get { return _currentRoundIndex; }
            set { _currentRoundIndex = value; }
        }

        public string CurrentRoundTileMaterialName
        {
            get { return _currentRoundTileMaterialName; }
        }
        
        public List<string> GetRemainingTileMaterialList
        {
            // Returns the live pool list, so changes made through it alter which materials later
            // rounds receive.
            get { return _remainingTileMaterialNames; }
        }
    }
}
