/*
 * Initialize binds the session to a game and a name. StartGame resolves with a typed start
 * response for an activity type that defaults to Game. EndGame reports the end arguments, adaptive
 * scoring data, an optional final score and a pretest flag.
 */
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.GameSession
{
    public interface IGameSessionService
    {
        IPromise Initialize(IGame game, string gameName);
        IPromise<ReadingActivityStartResponse<T>> StartGame<T>(ActivityType activityType = ActivityType.Game)
            where T : IGameDataPayload;

        void EndGame<T>(GameEndedEventArgs gameQuitEventArgs, AdaptiveScoringDataPayload<T> adaptiveScoringDataPayload, int? finalScore, bool isPretest = false);
    }
}
