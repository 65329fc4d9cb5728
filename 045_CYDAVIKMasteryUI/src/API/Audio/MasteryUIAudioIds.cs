/*
 * Holds the ids of the sounds that the audio service loads and plays.
 */
namespace CYDAVIK.MasteryUI.API.Audio
{
    public static class MasteryUIAudioIds
    {
        public const string AudioClick = "SFXClick";
    }
}
