using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SentenceShow.Gameplay
{
    /// <summary>
    /// Names of the data assets and sound banks the gameplay loads, given through the entity
    /// component's settings.
    /// </summary>
    internal interface IGameplaySettings : IEntityComponentSettings
    {
        string GameWorldDataName { get; }
        string PhonemeBlendValuesDataName { get; }
        string[] SoundBankKeys { get; }
        /// <summary>
        /// Used when the level data names no module.
        /// </summary>
        string Module { get; }
        /// <summary>
        /// Colours left out when tile colours are picked.
        /// </summary>
        string[] ColorsBlacklist { get; }
        bool BossLevel { get; }
    }
}
