using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.TrackTracer.Gameplay
{
    /// <summary>
    /// Names of the content set items and sound banks a tracing level loads.
    /// </summary>
    internal interface IGameplaySettings : IEntityComponentSettings
    {
        string GameWorldDataName { get; }
        string LevelDataName { get; }
        string PhonemeBlendValuesDataName { get; }
        string BlurtAnimatedTextureDataName { get; }
        string[] SoundBankKeys { get; }
        string[] ColorsBlacklist { get; }
    }
}
