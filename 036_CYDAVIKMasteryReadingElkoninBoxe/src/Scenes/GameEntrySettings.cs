/*
 * Carries the entry scene's settings, each set once through the constructor and read-only
 * afterwards. GameEntryManager formats AudioMixerFormat with each audio channel's name to find
 * mixer content, and loads HomeScene by name once the earlier setup steps succeed.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Scenes
{
    internal class GameEntrySettings : IEntityComponentSettings
    {
        public string AudioMixerFormat { get; private set; }
        public string HomeScene { get; private set; }
        public GameplayStrategy GameplayStrategy { get; private set; }
        public string GameDataPath { get; private set; }
        public string CardImagesDictionaryKey { get; private set; }

        public GameEntrySettings(string audioMixerFormat, string homeScene, GameplayStrategy gameplayStrategy, string gameDataPath, string cardImagesDictionaryKey)
        {
            AudioMixerFormat = audioMixerFormat;
            HomeScene = homeScene;
            GameplayStrategy = gameplayStrategy;
            GameDataPath = gameDataPath;
            CardImagesDictionaryKey = cardImagesDictionaryKey;
        }
    }
}
