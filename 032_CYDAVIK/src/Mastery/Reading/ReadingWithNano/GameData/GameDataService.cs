using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.GameData
{
    /// <summary>
    /// Holds the level data from the activity start and the phoneme blend values.
    /// </summary>
    internal class GameDataService : IGameDataService
    {
        private PhonemeBlendDataPayload _phonemeBlendData;

        public LevelDataPayload LevelDataPayload { get; private set; }

        public IPromise SetLevelData(LevelDataPayload levelData)
        {
            LevelDataPayload = levelData;
            return Promise.Resolved();
        }

        public IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData)
        {
            _phonemeBlendData = phonemeBlendData;
            return Promise.Resolved();
        }

        /// <summary>
        /// A sound without a stored value gives 0.
        /// </summary>
        public int GetPhonemeBlendValue(string sound)
        {
            return _phonemeBlendData != null && _phonemeBlendData.BlendValues.TryGetValue(sound, out var value) ? value : 0;
        }
    }
}
