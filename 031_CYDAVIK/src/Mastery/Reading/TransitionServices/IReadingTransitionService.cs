/*
 * Extends the game transition service with a two-stage game end. GameEndBegin takes the end
 * arguments and a flag to force CID. GameEndComplete takes the start response and an optional end
 * response, and resolves with reading end arguments. Callbacks for both stages can be assigned,
 * and the getters expose the resulting state.
 */
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Games;
using CYDAVIK.Promises.V1.Interfaces;
using System;

namespace CYDAVIK.Mastery.Reading.TransitionServices
{
    public interface IReadingTransitionService : IGameTransitionService
    {
        bool HasGameFinishedEnding { get; }

        IPromise GameEndBegin(GameEndedEventArgs gameEndedEventArgs, bool shouldForceCID);
        IPromise<ReadingGameEndEventArgs> GameEndComplete(
            ReadingActivityStartResponse startActivityResponse,
            ReadingActivityEndResponse endActivityResponse = null);

        Action<GameEndedEventArgs, bool> OnGameEndBegin { get; set; }
        Action<ReadingGameEndEventArgs, bool> OnGameEndComplete { get; set; }

        ReadingGameEndEventArgs EndEventArgs { get; }

        bool IsForcingCID { get; }
    }
}
