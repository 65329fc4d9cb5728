/*
 * Tracks the end of a reading game in two phases. GameEndBegin ends the game through the base
 * service, notifies OnGameEndBegin and marks the ending as in progress. GameEndComplete later
 * turns the activity's end response into ReadingGameEndEventArgs and stores them in EndEventArgs.
 * It then marks the ending finished and notifies OnGameEndComplete, saying whether a forced
 * activity id is present. HasGameFinishedEnding is false only between the two calls, so callers
 * can poll it while waiting for the results.
 */
using System;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Games;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Games;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TransitionServices
{
    public class ReadingTransitionService : GameTransitionService, IReadingTransitionService
    {
        public bool HasGameFinishedEnding => _hasGameFinishedEnding;
        public Action<GameEndedEventArgs, bool> OnGameEndBegin { get; set; }
        public Action<ReadingGameEndEventArgs, bool> OnGameEndComplete { get; set; }
        public ReadingGameEndEventArgs EndEventArgs { get; private set; }
        public bool IsForcingCID { get; private set; }

        /// <summary>
        /// Starts true, so before any game has ended the service reports no ending in progress.
        /// </summary>
        private bool _hasGameFinishedEnding = true;

        public IPromise GameEndBegin(GameEndedEventArgs gameEndedEventArgs, bool shouldForceCID)
        {
            EndGame(gameEndedEventArgs);

            OnGameEndBegin?.Invoke(gameEndedEventArgs, shouldForceCID);

            // These are reset after the begin callback runs, so handlers invoked above still see
            // the previous EndEventArgs and IsForcingCID.
            _hasGameFinishedEnding = false;
            EndEventArgs = null;
            IsForcingCID = false;
            return Promise.Resolved();
        }

        public IPromise<ReadingGameEndEventArgs> GameEndComplete(ReadingActivityStartResponse startActivityResponse,
            ReadingActivityEndResponse endActivityResponse = null)
        {
            var baseGameEndArgs = new GameEndedEventArgs(GameEndType.Complete);

            if (endActivityResponse == null || endActivityResponse.AdaptiveScoringResults == null)
            {
                // either we didn't pass data at all as a class, or we passed unexpected data.
                EndEventArgs = ReadingGameEndEventArgs.CreateDefault(baseGameEndArgs.EndType, baseGameEndArgs.Exception);
            }
            else
            {
                var forcedCidDict = endActivityResponse.ForcedPlayActivityInfo;
                string newForcedCid;

                if (forcedCidDict == null || forcedCidDict.Count == 0)
                {
                    newForcedCid = string.Empty;
                }
                else
                {
                    // Only the first key the enumerator yields is used; any other entries are
                    // ignored.
                    using (var enumerator = forcedCidDict.GetEnumerator())
                    {
                        enumerator.MoveNext();
                        newForcedCid = enumerator.Current.Key;
                    }
                }

                var adaptiveScoringResults = endActivityResponse.AdaptiveScoringResults;
                EndEventArgs = new ReadingGameEndEventArgs(startActivityResponse, newForcedCid,
                    adaptiveScoringResults, baseGameEndArgs.EndType, baseGameEndArgs.Exception);
            }

            _hasGameFinishedEnding = true;

            // IsForcingCID is recomputed only when a handler is subscribed; otherwise it keeps the
            // false value set by GameEndBegin.
            if (OnGameEndComplete != null)
            {
                IsForcingCID = !string.IsNullOrEmpty(EndEventArgs.ForcedCid);
                OnGameEndComplete(EndEventArgs, IsForcingCID);
            }

            return Promise<ReadingGameEndEventArgs>.Resolved(EndEventArgs).Catch(OnEndGameFailed);
        }

        /// <summary>
        /// Logs the failure and clears the in-progress flag, so a failed end does not leave
        /// HasGameFinishedEnding false.
        /// </summary>
        private void OnEndGameFailed(Exception exception)
        {
            Debug.LogError("EndActivity call failed: " + exception.Message);
            _hasGameFinishedEnding = true;
        }
    }
}
