/*
 * Holds the sound bank keys given at construction, offered as both gameplay settings and entity
 * component settings.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Game;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    // Settings that define how the gameplay should be reacting
    internal class BumperTilesGameplayControllerSettings : IGameplaySettings, IEntityComponentSettings
    {
        /// <summary>
        /// Set only by the constructor, which stores the array as given.
        /// </summary>
        public string[] SoundBankKeys { get; private set; }

        public BumperTilesGameplayControllerSettings(string[] soundBankKeys)
        {
            SoundBankKeys = soundBankKeys;
        }
    }
}
