/*
 * Holds the sound bank keys that the gameplay controller settings pass through the
 * IGameplaySettings interface.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Game;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{    
    internal class WordBirdGameplayControllerSettings : IGameplaySettings
    {
        public string[] SoundBankKeys { get; private set; }

        /// <summary>
        /// Stores the caller's array as given, so later changes to that array show through
        /// SoundBankKeys.
        /// </summary>
        public WordBirdGameplayControllerSettings(string[] soundBankKeys) {
            SoundBankKeys = soundBankKeys;
        }
    }
}
