/*
 * Tracks scoring for a level made of rounds: wrong attempts per round, a level score that counts
 * only rounds answered with no wrong attempts, and a per-round record of attempts. ResetForLevel
 * clears the score and the current round. ResetForRound clears the round's attempts and wrong
 * count. AddAnswered must come after a round's wrong attempts so the perfect check sees them.
 * PopulateEndActivityRoundData snapshots the current round from the player data service into the
 * end-activity list, which nothing in this class clears.
 */
using System.Collections.Generic;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.PlayerData
{
   internal class ScoreService : IScoreService
   {
      [Inject] private IPlayerDataService _playerDataService;

      [Inject] private IJsonService _jsonService;

      private List<SoundBlasterAttemptDataPayload> _roundAttempts =
         new List<SoundBlasterAttemptDataPayload>();

      private List<SoundBlasterEndActivityDataPayload> _endActivityData =
         new List<SoundBlasterEndActivityDataPayload>();

      private int _levelTotalAnswered;

      public int RoundWrongAttemptsCount { get; private set; }

      public int LevelScore { get; private set; }

      public List<SoundBlasterEndActivityDataPayload> EndActivityData { get { return _endActivityData; } }

      public void ResetForLevel()
      {
         Debug.Log("Resetting Scoring Data");
         _levelTotalAnswered = 0;
         LevelScore = 0;

         ResetForRound();
      }

      /// <summary>
      /// If the player has at least 1 less Score than the total rounds
      /// </summary>
      public bool HasPlayerPassedLevel()
      {
         // With 5 rounds in a level, a score of 4 or 5 passes and a score of 3 does not.
         return LevelScore >= _playerDataService.RoundsCountInLevel - 1;
      }

      public void ResetForRound()
      {
         _roundAttempts.Clear();
         RoundWrongAttemptsCount = 0;
      }

      public void AddAnswered(SoundBlasterAttemptDataPayload attemptDataPayload)
      {
         _levelTotalAnswered++;
         // Checked before the round is reset, so a single wrong attempt in the round means no
         // point.
         if (IsPerfectAnswer())
         {
            LevelScore++;
         }

         AddAttempt(attemptDataPayload);
      }

      public void AddWrongAttempt()
      {
         RoundWrongAttemptsCount++;
      }

      public bool AreTooManyWrongAttempts()
      {
         // Two wrong attempts in a round are the limit; the second one makes this true.
         return RoundWrongAttemptsCount >= 2;
      }

      public bool IsPerfectAnswer()
      {
         return RoundWrongAttemptsCount == 0;
      }

      public IPromise AddAttempt(SoundBlasterAttemptDataPayload attemptDataPayload)
      {
         _roundAttempts.Add(attemptDataPayload);
         Debug.Log("Attempt added: " + _jsonService.Serialize(attemptDataPayload));
         return Promise.Resolved();
      }

      public IPromise PopulateEndActivityRoundData()
      {
         SoundBlasterEndActivityDataPayload roundData = new SoundBlasterEndActivityDataPayload
         {
            NonsenseWord = _playerDataService.CurrentNonsenseWord,
            CorrectWord = _playerDataService.CurrentCorrectWord,
            Choices = _playerDataService.CurrentChoices,
            Answer = _playerDataService.CurrentAnswer,
            Action = _playerDataService.CurrentWordActionType,
            Position = _playerDataService.Position,
            Attempts = new List<SoundBlasterAttemptDataPayload>(_roundAttempts)
         };
         // Each entry is wrapped in slashes, so an answer "ba" is stored as "/ba/".
         for (int i = 0; i < roundData.Answer.Length; i++)
         {
            roundData.Answer[i] = "/" + roundData.Answer[i] + "/";
         }

         for (int i = 0; i < roundData.Choices.Length; i++)
         {
            roundData.Choices[i] = "/" + roundData.Choices[i] + "/";
         }

         Debug.Log("Round data added: " + _jsonService.Serialize(roundData));
         _endActivityData.Add(roundData);
         return Promise.Resolved();
      }
   }
}
