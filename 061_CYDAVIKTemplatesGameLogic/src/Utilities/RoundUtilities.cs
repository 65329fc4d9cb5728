using System.Collections.Generic;

namespace CYDAVIK.TemplatesGameLogic.Utilities
{
    /// <summary>
    /// Utility methods related to rounds used throughout the templates logic.
    /// </summary>
    internal static class RoundUtilities
    {
        /// <summary>
        /// Only this round type is listed as non-playable, so it awards no star.
        /// </summary>
        private const string _videoPlayerRoundType = "ReadingVideoPlayer";
        
        /// <summary>
        /// The list of round controller types known to not be playable.
        /// When a round is not playable, it does not award a star.
        /// </summary>
        private static readonly List<string> _nonPlayableRoundControllerTypes = new()
        {
            _videoPlayerRoundType,
        };

        /// <summary>
        /// Returns true if the round type is not in the list of known non-playable round types.
        /// </summary>
        /// <param name="roundType"> The type of the current round. </param>
        /// <returns> True if the round type is playable. </returns>
        public static bool IsPlayableRound(string roundType)
        {
            // Any unknown, empty or null type counts as playable.
            return !_nonPlayableRoundControllerTypes.Contains(roundType);
        }
    }
}
