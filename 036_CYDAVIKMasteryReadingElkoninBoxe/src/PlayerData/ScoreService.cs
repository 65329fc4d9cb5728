/*
 * Keeps per-round counts of wrong attempts and wrong bone feeds, a level score of perfect rounds,
 * and a list of round results for the end of the activity. A round is perfect when it had no wrong
 * attempts, so AddAnswered must run before ResetForRound clears the counters.
 * PopulateEndActivityRoundData takes the current round's details from IPlayerDataService plus the
 * attempts recorded by AddAttempt and appends them to EndActivityData, which ResetForLevel does
 * not clear.
 */
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.PlayerData
{
    internal class ScoreService : IScoreService
    {
        public int RoundWrongAttemptsCount { get; private set; }
        public int RoundWrongBoneFeedsCount { get; private set; }    
        public int LevelScore { get; private set; }
        public List<SoundHoundEndActivityDataPayload> EndActivityData => _endActivityData;

        [Inject] private IPlayerDataService _playerDataService;
        [Inject] private IJsonService _jsonService;

        private int _levelTotalAnswered;

        private List<SoundHoundAttemptDataPayload> _roundAttempts = new List<SoundHoundAttemptDataPayload>();
        private List<SoundHoundEndActivityDataPayload> _endActivityData = new();
        
        public void ResetForLevel()
        {
            // Also clears the round counters and recorded attempts through ResetForRound.
            _levelTotalAnswered = 0;
            LevelScore = 0;
            
            ResetForRound();
        }
        
        public bool HasPlayerPassedLevel()
        {
            // Passing needs a perfect score on at least all rounds but one, e.g. 4 perfect rounds out of 5.
            return LevelScore >= _playerDataService.RoundsCountInLevel - 1;
        }

        public void ResetForRound()
        {
            _roundAttempts.Clear();
            RoundWrongAttemptsCount = 0;
            RoundWrongBoneFeedsCount = 0;
        }

        public void AddWrongBoneFeed()
        {
            RoundWrongBoneFeedsCount++;
        }

        public bool AreTooManyWrongBoneFeeds()
        {
            // True from the second wrong feed in a round onward.
            return RoundWrongBoneFeedsCount >= 2;
        }

        public void AddAnswered()
        {
            _levelTotalAnswered++;
            if(IsPerfectAnswer())
            {
                LevelScore++;
            }
        }

        public void AddWrongAttempt()
        {
            RoundWrongAttemptsCount++;
        }

        public bool AreTooManyWrongAttempts()
        {
            // Like AreTooManyWrongBoneFeeds, true once a round has 2 or more wrong attempts.
            return RoundWrongAttemptsCount >= 2;
        }

        public bool IsPerfectAnswer()
        {
            return RoundWrongAttemptsCount == 0;
        }

        public IPromise AddAttempt(SoundHoundAttemptDataPayload attemptDataPayload)
        {
            _roundAttempts.Add(attemptDataPayload);
            Debug.Log($"Attempt added: {_jsonService.Serialize(attemptDataPayload)}");
            // Recording happens at once, so the promise is returned already resolved.
            return Promise.Resolved();
        }

        public IPromise PopulateEndActivityRoundData()
        {
            // Attempts is copied into a new list, so the clear in ResetForRound does not empty the
            // stored round.
            SoundHoundEndActivityDataPayload soundHoundEndActivityDataPayload = new SoundHoundEndActivityDataPayload()
            {
                WordId = _playerDataService.CurrentWord,
                Answer = _playerDataService.CurrentAnswer,
                Action = _playerDataService.CurrentWordTutorialType,
                Position = _playerDataService.Position,
                Attempts = new List<SoundHoundAttemptDataPayload>(_roundAttempts)
            };
            
            // Each answer entry is wrapped in slashes, e.g. "k" becomes "/k/"; the loop writes
            // into the array CurrentAnswer returned, not a copy.
            for (int i = 0; i < soundHoundEndActivityDataPayload.Answer.Length; i++)
            {
                soundHoundEndActivityDataPayload.Answer[i] = $"/{soundHoundEndActivityDataPayload.Answer[i]}/";
            }

            Debug.Log($"Round data added: {_jsonService.Serialize(soundHoundEndActivityDataPayload)}");
            _endActivityData.Add(soundHoundEndActivityDataPayload);
            return Promise.Resolved();
        }
    }
}
