/*
 * Holds one animation's settings: the animator trigger name, whether it loops, and its length in
 * seconds, used to time the return to idle.
 */
namespace CYDAVIK.Reading.TokensService.Data
{
    public struct TokenAnimationInfo
    {
        #region Public Fields

        public string AnimatorKey;
        public bool IsLooping;
        public float Duration;
        /// <summary>
        /// An empty key makes tokens skip setting any animator trigger.
        /// </summary>
        public static TokenAnimationInfo Default => new TokenAnimationInfo("", false, 0);

        #endregion

        #region Constructors

        public TokenAnimationInfo(string animatorKey, bool isLooping, float duration)
        {
            AnimatorKey = animatorKey;
            IsLooping = isLooping;
            Duration = duration;
        }

        #endregion
    }
}
