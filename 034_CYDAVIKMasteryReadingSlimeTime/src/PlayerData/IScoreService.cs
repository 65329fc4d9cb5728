using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PlayerData
{

    internal interface IScoreService
    {
        // need to keep track of wrong attempts, per round.
        int RoundWrongAttemptsCount { get; }
        // need to keep track of score, this is for the level
        // for a given round, may be more than one score (if you do rhymes and whatnot)
        int LevelScore { get; }

        // so we have to collect these and send them to post activity data.
        // this is for the current level.
        List<SlimeTimeEndActivityDataPayload> EndActivityData { get; }

        void ResetForLevel();
        bool HasPlayerPassedLevel();
        void ResetForRound();
        
        void AddAnswered(SlimeTimeAttemptDataPayload attemptDataPayload);
        void AddAnsweredRightPair(SlimeTimeAttemptDataPayload attemptDataPayload);
        void AddWrongAttempt();
        bool AreTooManyWrongAttempts();
        bool IsPerfectAnswer();
        /// <summary>
        /// The promise resolves once the attempt is recorded, and later end-of-activity data
        /// depends on that record.
        /// </summary>
        IPromise AddAttempt(SlimeTimeAttemptDataPayload attemptDataPayload);
        IPromise AddAttemptRightPair(SlimeTimeAttemptDataPayload attemptDataPayload);

        // used to capture Round data and clear the round in one step
        IPromise PopulateEndActivityRoundData();   
        IPromise PopulateEndActivityRoundDataRightPair();

        // this is to adjust partial credit for cases of answering a bad slime but getting a slime rhyme, and 
        // then getting the whole correct answer for slime, for example.  When this is called, 
        // second to last of EndActityData should go to zero.
        void AddPartialCredit();
    }
}
