/*
 * Entry points that load a game by activity id and load the results scene from an activity start
 * response.
 */
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Features
{
    public interface IFeatureInvocationFacade
    {
        IPromise LoadGame(string activityId, string pretestSingleColorCIDOrEmpty);
        IPromise LoadResultsScene(ReadingActivityStartResponse activityStartResponse);
    }
}
