using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameData
{
    /// <summary>
    /// Holds the data the game loads from its content set; each setter resolves once the data is
    /// stored.
    /// </summary>
    internal interface IGameDataService
    {
        LevelDataPayload LevelDataPayload { get; }
        BlurtAnimatedTextureDataPayload BlurtAnimatedTextureDataPayload { get; }
        IPromise SetLevelData(LevelDataPayload levelData);
        IPromise SetPhonemeBlendValues(PhonemeBlendDataPayload phonemeBlendData);
        IPromise SetBlurtAnimatedTextureData(BlurtAnimatedTextureDataPayload blurtAnimatedTextureData);
    }
}
