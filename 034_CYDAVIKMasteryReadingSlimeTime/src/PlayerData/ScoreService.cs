/*
 * Tracks scoring and attempt records for a level. Each round collects attempt payloads in one of
 * two lists, and wrong attempts are counted separately. PopulateEndActivityRoundData and its
 * RightPair variant snapshot the current round into the end-activity list, reading the round's
 * words from the player data service. That service must already point at the round being recorded,
 * and the snapshot must be taken before ResetForRound clears the lists. The end-activity list is
 * never cleared here, so it grows across levels.
 */
using System.Collections.Generic;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Promises.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PlayerData
{
    internal class ScoreService : IScoreService
    {
        #region DI
        
        [Inject] private IPlayerDataService _playerDataService;
        [Inject] private IJsonService _jsonService;
        #endregion
        
        #region Fields

        /// <summary>
        /// Attempts recorded through AddAnswered or AddAttempt; they are copied into the record
        /// made by PopulateEndActivityRoundData.
        /// </summary>
        private List<SlimeTimeAttemptDataPayload> _roundAttempts = new List<SlimeTimeAttemptDataPayload>();
        /// <summary>
        /// Attempts recorded through AddAnsweredRightPair; they are copied only by
        /// PopulateEndActivityRoundDataRightPair.
        /// </summary>
        private List<SlimeTimeAttemptDataPayload> _roundAttemptsRightPair = new List<SlimeTimeAttemptDataPayload>();

        /// <summary>
        /// Incremented on each answer and reset per level, but never read here.
        /// </summary>
        private int _levelTotalAnswered;
        /// <summary>
        /// Neither reset method clears this list, so the records of successive levels accumulate.
        /// </summary>
        private List<SlimeTimeEndActivityDataPayload> _endActivityData = new List<SlimeTimeEndActivityDataPayload>();

        #endregion
        
        #region Properties
        
        public int RoundWrongAttemptsCount { get; private set; }
        public int LevelScore { get; private set; }
        public List<SlimeTimeEndActivityDataPayload> EndActivityData => _endActivityData;

        #endregion

        #region Methods
        

        public void ResetForLevel()
        {
            _levelTotalAnswered = 0;
            LevelScore = 0;
            // Also clears the round attempt lists and the wrong-attempt count.
            ResetForRound();
        }
        
        public bool HasPlayerPassedLevel()
        {
            // Allows one miss. Example: with 5 rounds, a score of 4 or more passes.
            // RoundsCountInLevel includes tutorial and bonus rounds.
            return LevelScore >= _playerDataService.RoundsCountInLevel - 1;
        }
        
        public void ResetForRound()
        {
            _roundAttempts.Clear();
            _roundAttemptsRightPair.Clear();
            RoundWrongAttemptsCount = 0;
        }

        public void AddAnswered(SlimeTimeAttemptDataPayload attemptDataPayload)
        {
            _levelTotalAnswered++;
            // The perfect check runs before the attempt is stored and depends only on the
            // wrong-attempt count. So an answer scores a point only if AddWrongAttempt was not
            // called in this round.
            if (IsPerfectAnswer())
            {
                LevelScore++;
            }
            AddAttempt(attemptDataPayload);
        }
        
        /// <summary>
        /// Unlike AddAnswered, this neither counts the answer nor changes the score.
        /// </summary>
        public void AddAnsweredRightPair(SlimeTimeAttemptDataPayload attemptDataPayload)
        {
            AddAttemptRightPair(attemptDataPayload);
        }

        public void AddPartialCredit()
        {
            // Adds a point with no check; callers decide when partial credit applies.
            LevelScore++;
        }
        
        public void AddWrongAttempt()
        {
            RoundWrongAttemptsCount++;
        }
        
        public bool AreTooManyWrongAttempts()
        {
            // A single wrong attempt in the round already counts as too many.
            return RoundWrongAttemptsCount >= 1;
        }
        
        public bool IsPerfectAnswer()
        {
            return RoundWrongAttemptsCount == 0;
        }
        
        /// <summary>
        /// Stores the attempt and returns an already resolved promise, so chained work runs without
        /// waiting.
        /// </summary>
        public IPromise AddAttempt(SlimeTimeAttemptDataPayload attemptDataPayload)
        {
            _roundAttempts.Add(attemptDataPayload);
            Debug.Log("Attempt added: " + _jsonService.Serialize(attemptDataPayload));
            return Promise.Resolved();
        }
        
        public IPromise AddAttemptRightPair(SlimeTimeAttemptDataPayload attemptDataPayload)
        {
            _roundAttemptsRightPair.Add(attemptDataPayload);
            Debug.Log("Attempt added: " + _jsonService.Serialize(attemptDataPayload));
            return Promise.Resolved();
        }

        public IPromise PopulateEndActivityRoundData()
        {

            var endActivityData = new SlimeTimeEndActivityDataPayload
            {
                AnchorWord = _playerDataService.CurrentAnchorWord,
                Action = _playerDataService.CurrentActionType,
                Attempts = new List<SlimeTimeAttemptDataPayload>(_roundAttempts),
                RhymePairs = _playerDataService.CurrentRhymePairs,
                Distractor = _playerDataService.CurrentDistractor,
                TargetWord = _playerDataService.CurrentTargetWord,
                Matches = _playerDataService.CurrentWordMatches
            };
            Debug.Log("Round data added: " + _jsonService.Serialize(endActivityData));
            _endActivityData.Add(endActivityData);
            return Promise.Resolved();
        }
        
        public IPromise PopulateEndActivityRoundDataRightPair()
        {
            var endActivityData = new SlimeTimeEndActivityDataPayload
            {
                AnchorWord = _playerDataService.CurrentAnchorWord,
                Action = _playerDataService.CurrentActionType,
                Attempts = new List<SlimeTimeAttemptDataPayload>(_roundAttemptsRightPair),
                RhymePairs = _playerDataService.CurrentRhymePairs,
                Distractor = _playerDataService.CurrentDistractor,
                TargetWord = _playerDataService.CurrentTargetWord,
                Matches = _playerDataService.CurrentWordMatches
            };
            Debug.Log("Round data added: " + _jsonService.Serialize(endActivityData));
            _endActivityData.Add(endActivityData);
            return Promise.Resolved();
        }
        #endregion
        
    }
}
