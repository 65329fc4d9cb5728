/*
 * Holds an optional array of sound bank keys, set only through the constructor; it may be null.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Game;

namespace CYDAVIK.Games.Mastery.Reading.Song
{
    internal class SongControllerSettings : IGameplaySettings, IEntityComponentSettings
    {
        public string[]? SoundBankKeys { get; private set; }

        public SongControllerSettings(string[]? soundBankKeys)
        {
            SoundBankKeys = soundBankKeys;
        }
    }
}
