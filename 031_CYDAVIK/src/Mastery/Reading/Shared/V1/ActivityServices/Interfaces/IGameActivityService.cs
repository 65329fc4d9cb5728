/*
 * Game activity lifecycle: Initialize binds an IGame, Start returns a start response typed by a
 * game data payload, and Cancel or End send adaptive scoring data and return an end response.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces
{
    public interface IGameActivityService
    {
        void Initialize(IGame game);

        IPromise<ReadingActivityStartResponse<T>> Start<T>() where T : IGameDataPayload;

        IPromise<ReadingActivityEndResponse> Cancel<T>(AdaptiveScoringDataPayload<T> adaptiveScoringDataPayload);

        IPromise<ReadingActivityEndResponse> End<T>(AdaptiveScoringDataPayload<T> adaptiveScoringDataPayload);
    }
}
