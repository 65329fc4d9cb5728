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
        
        /// <summary>
        /// These are set apart from the numbered groups at 100 and up, so the main list can grow
        /// without clashing with them.
        /// </summary>
        Alternate1 = 100,
        Alternate2 = 101,
        Alternate3 = 102,
    }
}
