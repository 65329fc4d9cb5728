/*
 * Describes how to play one tile animation: the animator key to trigger, what happens when the
 * sequence ends, and a duration.
 */
namespace CYDAVIK.Reading.TilesService.Data
{
    public struct TileAnimationInfo
    {
        #region Properties
        public string AnimatorKey;
        public SequenceEndOptions SequenceEndOptions;
        public float Duration;
        #endregion

        #region Local Methods
        /// <summary>
        /// Default has an empty key and loops, unlike default(TileAnimationInfo), whose key is
        /// null.
        /// </summary>
        public static TileAnimationInfo Default => new TileAnimationInfo("", SequenceEndOptions.Loop, 0f);

        public TileAnimationInfo(string animatorKey, SequenceEndOptions sequenceEndOptions, float duration)
        {
            AnimatorKey = animatorKey;
            SequenceEndOptions = sequenceEndOptions;
            Duration = duration;
        } 
        #endregion
    }
}
