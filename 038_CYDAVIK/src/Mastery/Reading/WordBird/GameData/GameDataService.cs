using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBird.GameData
{
    /// <summary>
    /// Keeps the level data the game was started with.
    /// </summary>
    internal class GameDataService : IGameDataService
    {
        public LevelDataPayload LevelDataPayload { get; private set; }

        public IPromise SetLevelData(LevelDataPayload levelData)
        {
            LevelDataPayload = levelData;
            return Promise.Resolved();
        }
    }
}
