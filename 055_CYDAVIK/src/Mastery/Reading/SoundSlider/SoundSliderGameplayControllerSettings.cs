/*
 * Holds the sound-bank key array passed to the constructor and exposes it read-only as
 * IGameplaySettings.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Game;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal class SoundSliderGameplayControllerSettings : IGameplaySettings
    {
        public string[] SoundBankKeys { get; private set; }

        public SoundSliderGameplayControllerSettings(string[] soundBankKeys)
        {
            SoundBankKeys = soundBankKeys;
        }
    }
}
