/*
 * Declares the score service. It covers per-round wrong attempt counts and level score, reset
 * calls for level and round, and pass, too-many-wrong and perfect checks. It records attempts:
 * AddAttempt and PopulateEndActivityRoundData return promises, while AddAnswered and
 * AddWrongAttempt return nothing.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData
{
    internal interface IScoreService
    {
        int RoundWrongAttemptsCount { get; }
        int LevelScore { get; }
        List<SoundBlasterEndActivityDataPayload> EndActivityData { get; }
        void ResetForLevel();
        bool HasPlayerPassedLevel();
        void ResetForRound();
        void AddAnswered(SoundBlasterAttemptDataPayload attemptDataPayload);
        void AddWrongAttempt();
        bool AreTooManyWrongAttempts();
        bool IsPerfectAnswer();
        IPromise AddAttempt(SoundBlasterAttemptDataPayload attemptDataPayload);
        IPromise PopulateEndActivityRoundData();
    }
}
