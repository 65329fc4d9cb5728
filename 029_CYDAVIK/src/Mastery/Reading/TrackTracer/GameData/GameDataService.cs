using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameData
{
    /// <summary>
    /// Keeps the level and blurt texture data (the blend values are not kept); a later setter call replaces the earlier data.
    /// </summary>
    internal class GameDataService : IGameDataService
    {
        public LevelDataPayload LevelDataPayload { get; private set; }
        public BlurtAnimatedTextureDataPayload BlurtAnimatedTextureDataPayload { get; private set; }

        public IPromise SetLevelData(LevelDataPayload levelData)
        {
            LevelDataPayload = levelData;
            return Promise.Resolved();
        }

        public IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData)
        {
            return Promise.Resolved();
        }

        public IPromise SetBlurtAnimatedTextureData(BlurtAnimatedTextureDataPayload blurtAnimatedTextureData)
        {
            BlurtAnimatedTextureDataPayload = blurtAnimatedTextureData;
            return Promise.Resolved();
        }
    }
}
