/*
 * Tracks the levels of one game by turning each level start and end into a checkpoint call on the
 * activity service. SetTrackedGame must be called before StartLevel, because the checkpoint
 * request reads the game's activity id. Each call creates its own promise, resolves it from the
 * checkpoint response and fails it when the checkpoint call fails. On success, LevelStarted or
 * LevelEnded is raised only after the caller's promise has been resolved.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.ActivityServices.V1.Payloads;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Games;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Games;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Games
{
    public class GameLevelService : ILevelService
    {
        [Inject]
        private IActivityService _activityService;

        private IGame _game;
        
        public int CurrentLevelId { get; set; }
        
        public int CurrentSubLevelId { get; private set; }
        
        public event LevelStartedHandler LevelStarted;
        public event LevelEndedHandler LevelEnded;
        public event SubLevelStartedHandler SubLevelStarted;
        public event SubLevelEndedHandler SubLevelEnded;
        
        public GameLevelService()
        {
            // Empty handlers let LevelStarted and LevelEnded be invoked without a null check.
            LevelStarted = (_, __) => { };
            LevelEnded = (_, __) => { };
        }
        
        public void SetTrackedGame(IGame game)
        {
            _game = game;
        }
        
        public IPromise<ILevelInfo> StartLevel(int levelId)
        {
            var startLevelPromise = new Promise<ILevelInfo>();

            // The levelId and the promise go through Then as extra arguments, so
            // OnStartLevelSuccess receives them along with the response.
            _activityService.StartCheckpoint<IActivityStartResponse>(new CheckpointStartRequest(_game.GameInfo.GameActivityId.ToString(), levelId))
                .Then<int, Promise<ILevelInfo>>(OnStartLevelSuccess, levelId, startLevelPromise)
                .Catch(startLevelPromise.Fail);
            
            return startLevelPromise;
        }
        
        private void OnStartLevelSuccess(IActivityStartResponse response, int levelId, Promise<ILevelInfo> levelInfoPromise)
        {
            // The checkpoint's activity instance id becomes the level's InstanceId, which EndLevel
            // sends back to close the same checkpoint.
            var gameLevelInfo = new LevelInfo(response.ActivityInstanceId);
            levelInfoPromise.Resolve(gameLevelInfo);
            // CurrentLevelId changes only after a successful start, so a failed start leaves the
            // previous value in place.
            CurrentLevelId = levelId;
            LevelStarted.Invoke(this, new LevelStartedEventArgs(gameLevelInfo));
        }

        public IPromise<IGameLevelEndedResponse> EndLevel(ILevelInfo levelInfo)
        {
            var endLevelPromise = new Promise<IGameLevelEndedResponse>();

            // Requesting the reading-specific response type gives an object that implements
            // IGameLevelEndedResponse, so it can resolve the caller's promise directly.
            _activityService.EndCheckpoint<IReadingGameLevelEndedResponse>(new CheckpointEndRequest(levelInfo.InstanceId))
                .Then(OnEndLevelSuccess, endLevelPromise)
                .Catch(endLevelPromise.Fail);
            
            return endLevelPromise;
        }

        public void StartSubLevel(int subLevelId)
        {
        }

        public void EndSubLevel()
        {
        }

        private void OnEndLevelSuccess(IReadingGameLevelEndedResponse response, Promise<IGameLevelEndedResponse> endLevelPromise)
        {
            endLevelPromise.Resolve(response);
            LevelEnded.Invoke(this, new LevelEndedEventArgs(response));
        }
    }

    /// <summary>
    /// Combines the game SDK's level-ended response with the activity service's end response, so
    /// one object satisfies both.
    /// </summary>
    public interface IReadingGameLevelEndedResponse : IGameLevelEndedResponse, IActivityEndResponse
    {
    }

    public class ReadingGameLevelEndedResponse : ActivityEndResponse, IReadingGameLevelEndedResponse
    {
    }
}
