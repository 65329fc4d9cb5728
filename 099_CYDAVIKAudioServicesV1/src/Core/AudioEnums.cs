namespace CYDAVIK.AudioServices.V1.Core
{
    /// <summary>
    /// Mixer channels a sound plays through; the name of each is its mixer group and "{Name}Volume"
    /// its exposed volume. The order matches the game SDK's GameAudioOutputChannel, which is cast to it.
    /// </summary>
    public enum AudioOutputChannel
    {
        Background,
        SoundEffects,
        VoiceOver,
        VoiceChat,
        UserInterface,
        Ambient,
        Custom1,
        Custom2,
        Custom3,
        Music
    }

    /// <summary>
    /// What playing a sound that is already playing does (same order as GameAudioOverlapType).
    /// </summary>
    public enum AudioOverlapType
    {
        Continue,
        Restart,
        Stack,
        CreateNew
    }

    /// <summary>
    /// Which of a sound's clips each play takes (same order as GameAudioClipPlayOrder).
    /// </summary>
    public enum AudioClipPlayOrder
    {
        Default,
        Sequential,
        Random,
        RandomExhaustive
    }
}
