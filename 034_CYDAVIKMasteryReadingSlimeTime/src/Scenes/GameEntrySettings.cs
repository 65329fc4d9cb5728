/*
 * Settings object implementing IEntityComponentSettings that holds an audio mixer format, a home
 * scene and a game data path. Each value is set once by the constructor and is read-only from
 * outside.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Scenes
{
    internal class GameEntrySettings : IEntityComponentSettings
    {
        public string AudioMixerFormat { get; private set; }
        public string HomeScene { get; private set; }
        public string GameDataPath { get; private set; }

        public GameEntrySettings(string audioMixerFormat, string homeScene, string gameDataPath)
        {
            AudioMixerFormat = audioMixerFormat;
            HomeScene = homeScene;
            GameDataPath = gameDataPath;
        }
    }
}
