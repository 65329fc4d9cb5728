namespace CYDAVIK.VideoPlayerService.Data
{
    /// <summary>
    /// Settings used to play different types of video clips with the video player
    /// </summary>
    public class VideoPlayerSettings
    {
        /// <summary>
        /// Describes whether the video can be paused by a tap on the screen
        /// </summary>
        public bool CanPauseByTapping;

        /// <summary>
        /// Describes if the video has a skip button
        /// </summary>
        public bool HasSkipButton;

        /// <summary>
        /// should the player start playing once the video has been set, or should it wait
        /// </summary>
        public bool PlayOnVideoSet;

        /// <summary>
        /// is the player full screen on creation or not. Typically you want to pass 'true' for a one time event. And 'false' for a prefab that is always the
        /// same, but has more than once instance (i.e key ad, video ad, etc as one time events should be full screen, and typically spawned once per game. Whereas a
        /// banner/other type of video ad that spawns more than once and get toggled on/off should set this to false).
        /// </summary>
        public bool FullScreenOnCreation = true;

        /// <summary>
        /// should the video player animate when toggled back on/off, defaults to no animation
        /// </summary>
        public bool ShouldAnimateOnToggle;
    }
}
