/*
 * Gameplay settings for the teaching video game, holding only the sound bank keys passed in at
 * construction.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Game;

namespace CYDAVIK.Games.Mastery.Reading.TeachingVideo
{
    public class TeachingVideoControllerSettings : IGameplaySettings
    {
        public string[] SoundBankKeys { get; private set; }

        public TeachingVideoControllerSettings(string[] soundBankKeys)
        {
            SoundBankKeys = soundBankKeys;
        }
    }
}
