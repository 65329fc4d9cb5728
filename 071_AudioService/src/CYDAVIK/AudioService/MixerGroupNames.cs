namespace CYDAVIK.AudioService
{
    /// <remarks>
    /// WARNING: The order of the mixer-groups should not change.
    /// Total number of items must preserved. If an item is removed, it must be replaced with an item that serves no purpose.
    /// </remarks>
    public enum MixerGroupNames : byte
    {
        /// <summary>
        /// WARNING: The order of the mixer-groups should not change.
        /// </summary>
        BackgroundMusic = 1,
        /// <summary>
        /// WARNING: The order of the mixer-groups should not change.
        /// </summary>
        AmbientSFX = 2,
        /// <summary>
        /// WARNING: The order of the mixer-groups should not change.
        /// </summary>
        UiSFX = 3,
        /// <summary>
        /// WARNING: The order of the mixer-groups should not change.
        /// </summary>
        Narrator = 4,
        /// <summary>
        /// WARNING: The order of the mixer-groups should not change.
        /// </summary>
        Characters = 5,
        /// <summary>
        /// WARNING: The order of the mixer-groups should not change.
        /// </summary>
        PauseMenu = 6,
        SFX = 7, VO = 8, // groups of the template activities
        Tiles = 9, SpeechSounds = 10, AlphabetMasteryVoiceAudio = 11, // groups of the tiles and blurt services
        FX = 12, MasteryVoice = 13, SoundFX = 14, TeacherAudio = 15, UI = 16, VoiceOver = 17, // groups of the book player
        
        /// <summary>
        /// These are set apart from the numbered groups at 100 and up, so the main list can grow
        /// without clashing with them.
        /// </summary>
        Alternate1 = 100,
        Alternate2 = 101,
        Alternate3 = 102,
    }
}
