namespace CYDAVIK.AudioService
{
    /// <remarks>
    /// WARNING: The order of the snapshots should not change.
    /// 
    /// Total number of items must preserved. If an item is removed, it must be replaced with an item that serves no purpose.
    /// </remarks>
    public enum Snapshots : byte
    {
        /// <summary>
        /// Values are implicit from 0, so reordering or removing an item changes the number of
        /// every item after it.
        /// </summary>
        Hub,
        Activity,
        ActivityLowBG,
        ActivityNoBG,
        Pause,
        WrapUpScreen,
        Gameplay, // snapshot of the template activities
        // The shell's start mix, the hub's silenced buses, the mix set once an activity is loaded, the wrap-up
        // background mix.
        LobbyCampus,
        STOP_ALL_BUSES,
        Default,
        WrapUpScreenBackground,
        // The book player's mixes.
        MutedSFX, Normal, QuizBookmarkActivity, ReadingMode, StandardBookPlayback, TeachingMomentOn, UIFocus, UISpoken
    }
}
