/*
 * Declares per-player round state and scoring. IPlayerDataService exposes the current round's
 * word, sprite, options, answer and tutorial type, and moves between rounds. IScoreService counts
 * wrong attempts and wrong bone feeds, tracks the level score and builds the end-of-activity data.
 * Both services have ResetForLevel and ResetForRound.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.TutorialStrategies;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.PlayerData
{
    internal interface IPlayerDataService
    {
        int RoundsCountInLevel { get; }
        int CurrentRoundIndex { get; }
        string CurrentWord { get; }
        Sprite CurrentSprite { get; }
        string[] CurrentOptions { get; }
        string[] CurrentAnswer { get; }
        TutorialStrategyType CurrentWordTutorialType { get; }
        int Position { get; }
        void ResetForLevel();
        void ResetForRound();
        bool DoesNextRoundExist();
        /// <summary>
        /// Returns a bool, unlike ResetForRound, so callers can branch on whether the round
        /// advanced.
        /// </summary>
        bool TryProceedToNextRound();
    }

    internal interface IScoreService
    {
        int RoundWrongAttemptsCount { get; }
        int LevelScore { get; }
        List<SoundHoundEndActivityDataPayload> EndActivityData { get; }
        void ResetForLevel();
        bool HasPlayerPassedLevel();
        void ResetForRound();
        void AddWrongBoneFeed();
        bool AreTooManyWrongBoneFeeds();
        void AddAnswered();
        void AddWrongAttempt();
        bool AreTooManyWrongAttempts();
        bool IsPerfectAnswer();
        /// <summary>
        /// Only this and PopulateEndActivityRoundData return promises; the other scoring members
        /// return void, bool or int.
        /// </summary>
        IPromise AddAttempt(SoundHoundAttemptDataPayload attemptDataPayload);
        IPromise PopulateEndActivityRoundData();
    }
}
