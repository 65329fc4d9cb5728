/*
 * Holds addressable key strings for UI audio assets.
 */
namespace CYDAVIK.MasteryUI.API.Audio
{
    public static class MasteryUIAudioAddressableKeys
    {
        /// <summary>
        /// This value equals the key the audio service builds from its format string with the click
        /// id, "MasteryUI_" + "SFXClick" + "AudioConfig".
        /// </summary>
        public const string AudioClickAudioConfig = "MasteryUI_SFXClickAudioConfig";
        public const string ProductNarratorYesAudioClip = "MasteryUIProduct_NarratorYesAudioClip";
        public const string ProductNarratorNoAudioClip = "MasteryUIProduct_NarratorNoAudioClip";
        public const string ProductNarratorStopPlayingAudioClip = "MasteryUIProduct_NarratorStopPlayingAudioClip";
    }
}
