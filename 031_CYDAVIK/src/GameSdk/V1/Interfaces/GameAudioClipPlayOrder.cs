/*
 * How a sound picks among its clips; IGameSoundConfig.ClipPlayOrder carries the choice.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public enum GameAudioClipPlayOrder
    {
        Default,
        Sequential,
        Random,
        RandomExhaustive
    }
}
