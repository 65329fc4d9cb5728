using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SentenceShow.GameData
{
    /// <summary>
    /// Holds the level from the activity start and the blend values from the content set; read
    /// LevelDataPayload only after SetLevelData has resolved.
    /// </summary>
    internal interface IGameDataService
    {
        LevelDataPayload LevelDataPayload { get; }
        /// <summary>
        /// The level's kind, e.g. "practice" or "boss".
        /// </summary>
        string LevelType { get; }
        IPromise SetLevelData(LevelDataPayload levelData);
        IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData);
    }
}
