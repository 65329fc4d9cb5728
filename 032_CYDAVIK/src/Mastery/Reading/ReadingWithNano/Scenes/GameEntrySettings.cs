using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Scenes
{
    /// <summary>
    /// Startup settings: the audio mixer name format (one per output channel) and the scene to load
    /// once the game data is in.
    /// </summary>
    internal class GameEntrySettings : IEntityComponentSettings
    {
        public string AudioMixerFormat { get; private set; }
        public string HomeScene { get; private set; }

        public GameEntrySettings(string audioMixerFormat, string homeScene)
        {
            AudioMixerFormat = audioMixerFormat;
            HomeScene = homeScene;
        }
    }
}
