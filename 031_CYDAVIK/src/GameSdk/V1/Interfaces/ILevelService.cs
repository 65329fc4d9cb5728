/*
 * Tracks levels and sub-levels for the game set through SetTrackedGame. StartLevel resolves with
 * an ILevelInfo, which EndLevel later takes back. Sub-levels start by id and end with no
 * arguments, and each start and end has its own event.
 */
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface ILevelService {
        event LevelStartedHandler LevelStarted;
        event LevelEndedHandler LevelEnded;

        event SubLevelStartedHandler SubLevelStarted;
        event SubLevelEndedHandler SubLevelEnded;

        int CurrentLevelId { get; }
        
        int CurrentSubLevelId { get; }
        
        void SetTrackedGame(IGame game);

        IPromise<ILevelInfo> StartLevel(int levelId);

        IPromise<IGameLevelEndedResponse> EndLevel(ILevelInfo levelInfo);

        void StartSubLevel(int subLevelId);
        
        void EndSubLevel();
    }
}
