/*
 * Maps text lengths to TileSize values, and a TileSize plus a wide flag to an addressable prefab
 * key. GetLargestTileSizeForSet gives one size that fits the longest string in a set.
 * DetermineTileAddressableKey turns a size into the key to load.
 */
using System.Collections.Generic;
using CYDAVIK.Reading.TilesService.Data;

namespace CYDAVIK.Reading.TilesService.Helpers
{
    public static class TileHelpers
    {
        private const int TileOneLetterCount = 1;
        private const int TileTwoLetterCount = 2;
        private const int TileThreeLetterCount = 3;
        private const int TileFourLetterCount = 4;
        private const int TileFiveLetterCount = 5;
        private const int TileSixLetterCount = 6;
        private const int TileSevenLetterCount = 7;
        private const int TileEightLetterCount = 8;
        private const int TileNineLetterCount = 9;

        /// <summary>
        /// Lengths 1–9 map to their own sizes. Zero, negatives and anything over 9 fall through to
        /// the default, so an empty string gets the largest tile. For example, 4 gives
        /// TileFourLetter and 12 gives TileNineLetter.
        /// </summary>
        public static TileSize GetTileSizeBasedOnTextLength(int textLength)
        {
            switch (textLength)
            {
                case TileOneLetterCount:
                    return TileSize.TileOneLetter;
                case TileTwoLetterCount: 
                    return TileSize.TileTwoLetter;
                case TileThreeLetterCount: 
                    return TileSize.TileThreeLetter;
                case TileFourLetterCount: 
                    return TileSize.TileFourLetter;
                case TileFiveLetterCount: 
                    return TileSize.TileFiveLetter;
                case TileSixLetterCount: 
                    return TileSize.TileSixLetter;
                case TileSevenLetterCount: 
                    return TileSize.TileSevenLetter;
                case TileEightLetterCount: 
                    return TileSize.TileEightLetter;
                // Nine shares the default branch, so the largest size covers every out-of-range
                // length.
                case TileNineLetterCount: 
                default:
                    return TileSize.TileNineLetter;
            }
        }

        /// <summary>
        /// Starts at -1 so any list, even one holding only empty strings, sets a length. An empty
        /// list leaves -1, which falls to the default branch and yields TileNineLetter. A null list
        /// throws on foreach.
        /// </summary>
        public static TileSize GetLargestTileSizeForSet(List<string> textList)
        {
            var largestLength = -1;
            foreach(var text in textList)
            {
                // Null entries count as length 0 rather than throwing. For example, ["at", null,
                // "frog"] gives 4, which is TileFourLetter.
                var length = text?.Length ?? 0;
                if(length > largestLength)
                {
                    largestLength = length;
                }
            }

            return GetTileSizeBasedOnTextLength(largestLength);
        }
        
        /// <summary>
        /// Wide keys are unique per size, while standard keys collapse sizes onto four shared
        /// prefabs. For example, TileThreeLetter and TileFourLetter both return the same standard
        /// key. Any unlisted size falls to the nine-letter keys.
        /// </summary>
        internal static string DetermineTileAddressableKey(TileSize size, bool isWide)
        {
            switch (size)
            {
                case TileSize.TileOneLetter:
                    if (isWide)
                    {
                        return TileSizeAddressableKeys.TileOneLetterWide;
                    }
                    return TileSizeAddressableKeys.TileOneLetter;
                case TileSize.TileTwoLetter:
                    if (isWide)
                    {
                        return TileSizeAddressableKeys.TileTwoLetterWide;
                    }
                    return TileSizeAddressableKeys.TileTwoLetter;
                case TileSize.TileThreeLetter:
                    if (isWide)
                    {
                        return TileSizeAddressableKeys.TileThreeLetterWide;
                    }
                    return TileSizeAddressableKeys.TileThreeLetter;
                case TileSize.TileFourLetter:
                    if (isWide)
                    {
                        return TileSizeAddressableKeys.TileFourLetterWide;
                    }
                    return TileSizeAddressableKeys.TileFourLetter;
                case TileSize.TileFiveLetter:
                    if (isWide)
                    {
                        return TileSizeAddressableKeys.TileFiveLetterWide;
                    }
                    return TileSizeAddressableKeys.TileFiveLetter;
                case TileSize.TileSixLetter:
                    if (isWide)
                    {
                        return TileSizeAddressableKeys.TileSixLetterWide;
                    }
                    return TileSizeAddressableKeys.TileSixLetter;
                case TileSize.TileSevenLetter:
                    if (isWide)
                    {
                        return TileSizeAddressableKeys.TileSevenLetterWide;
                    }
                    return TileSizeAddressableKeys.TileSevenLetter;
                case TileSize.TileEightLetter:
                    if (isWide)
                    {
                        return TileSizeAddressableKeys.TileEightLetterWide;
                    }
                    return TileSizeAddressableKeys.TileEightLetter;
                case TileSize.TileNineLetter:
                default:
                    if (isWide)
                    {
                        return TileSizeAddressableKeys.TileNineLetterWide;
                    }
                    return TileSizeAddressableKeys.TileNineLetter;
            }
        }
    }
}
