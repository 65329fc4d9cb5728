/*
 * Keeps the level score and each round's attempt history, and collects one end-of-activity record
 * per round. Game code resets once per level and once per round, counts wrong attempts as they
 * happen, and calls AddAnswered when the round is answered. A point is scored only if that round
 * had no wrong attempt. PopulateEndActivityRoundData copies the round's attempts along with the
 * current round fields from the player data service, so it needs to run before ResetForRound
 * clears them.
 */
using System.Collections.Generic;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.WordBird.GameData;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.PlayerData
{
    internal class ScoreService : IScoreService
    {
        [Inject]
        private IPlayerDataService _playerDataService;
        [Inject]
        private IJsonService _jsonService;

        private int _levelTotalAnswered;

        private List<WordBirdAttemptDataPayload> _roundAttempts = new List<WordBirdAttemptDataPayload>();

        /// <summary>
        /// ResetForLevel does not clear this list, so records build up across levels.
        /// </summary>
        private List<WordBirdEndActivityDataPayload> _endActivityData = new List<WordBirdEndActivityDataPayload>();
        
        public int RoundWrongAttemptsCount { get; private set; }
        public int LevelScore { get; private set; }
        public List<WordBirdEndActivityDataPayload> EndActivityData => _endActivityData;

        public void ResetForLevel()
        {
            _levelTotalAnswered = 0;
            LevelScore = 0;
            ResetForRound();
        }

        public bool HasPlayerPassedLevel()
        {
            // One missed round is allowed: in a 5-round level a score of 4 passes, and the round
            // count includes tutorial and bonus rounds.
            return LevelScore  >= _playerDataService.RoundsCountInLevel -1;
        }

        public void ResetForRound()
        {
            _roundAttempts.Clear();
            RoundWrongAttemptsCount = 0;
        }

        public void AddAnswered(WordBirdAttemptDataPayload attemptDataPayload)
        {
            _levelTotalAnswered++;

            // The check uses the round's wrong-attempt count, so only rounds answered with no
            // wrong attempt add a point.
            if (IsPerfectAnswer())
                LevelScore++;

            AddAttempt(attemptDataPayload);
        }

        public void AddWrongAttempt()
        {
            RoundWrongAttemptsCount++;
        }

        public bool AreTooManyWrongAttempts()
        {
            // A single wrong attempt is already too many.
            return RoundWrongAttemptsCount >= 1;
        }

        public bool IsPerfectAnswer()
        {
            return RoundWrongAttemptsCount == 0;
        }

        public IPromise AddAttempt(WordBirdAttemptDataPayload attemptDataPayload)
        {
            _roundAttempts.Add(attemptDataPayload);
            Debug.Log(("Attempt added: " + _jsonService.Serialize(attemptDataPayload)));
            return Promise.Resolved();
        }

        public IPromise PopulateEndActivityRoundData()
        {
            // The attempts are copied into a new list, so clearing _roundAttempts in ResetForRound
            // leaves the stored record intact.
            var roundData = new WordBirdEndActivityDataPayload
            {
                CorrectWord = _playerDataService.CurrentCorrectWord, // Eg. "house"
                Action = _playerDataService.CurrentActionType,      // Eg. "read"
                Letters = _playerDataService.Letters,
                Letter = _playerDataService.Letter,
                Distractors = _playerDataService.Distractors,
                Attempts = new List<WordBirdAttemptDataPayload>(_roundAttempts)
        };
            Debug.Log(("Round data added: " + _jsonService.Serialize(roundData)));
            _endActivityData.Add(roundData);
            return Promise.Resolved();
        }
    }
}
