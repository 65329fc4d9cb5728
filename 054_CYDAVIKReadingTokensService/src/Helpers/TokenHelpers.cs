using System.Collections.Generic;
using CYDAVIK.Reading.TokensService.Data;

namespace CYDAVIK.Reading.TokensService.Helpers
{
    /// <summary>
    /// A collection of helpers that are used internally in the Token services.
    /// </summary>
    public static class TokenHelpers
    {
        #region Token Size Constants

        private const int TokenOneLetterCount = 1;
        private const int TokenTwoLetterCount = 2;
        private const int TokenThreeLetterCount = 3;
        private const int TokenFourLetterCount = 4;
        private const int TokenFiveLetterCount = 5;
        private const int TokenSixLetterCount = 6;
        private const int TokenSevenLetterCount = 7;
        private const int TokenEightLetterCount = 8;
        private const int TokenNineLetterCount = 9;

        #endregion

        /// <summary>
        /// Evaluates the length of the string that is passed in order to use the appropriate size when creating a Token
        /// </summary>
        /// <param name="textLength">length of the string that will represent the value on the tile instance</param>
        public static TokenSize GetTokenSizeBasedOnTextLength(int textLength)
        {
            // Maps a length to the token that fits it. Lengths 1 to 9 match exactly.
            switch (textLength)
            {
                case TokenOneLetterCount:
                    return TokenSize.TokenOneLetter;
                case TokenTwoLetterCount:
                    return TokenSize.TokenTwoLetter;
                case TokenThreeLetterCount:
                    return TokenSize.TokenThreeLetter;
                case TokenFourLetterCount:
                    return TokenSize.TokenFourLetter;
                case TokenFiveLetterCount:
                    return TokenSize.TokenFiveLetter;
                case TokenSixLetterCount:
                    return TokenSize.TokenSixLetter;
                case TokenSevenLetterCount:
                    return TokenSize.TokenSevenLetter;
                case TokenEightLetterCount:
                    return TokenSize.TokenEightLetter;
                // 0, negative values and anything over 9 all fall through to the nine-letter size.
                // For example, a 12-letter word gets TokenNineLetter.
                case TokenNineLetterCount:
                default:
                    return TokenSize.TokenNineLetter;
            }
        }
        
        /// <summary>
        /// Evaluates a list of strings in order to determine the largest token size required to represent the entire list uniformly inside a level.
        /// </summary>
        /// <param name="textList">A list of string values that will be used on Tokens within an instance of a level</param>
        public static TokenSize GetLargestTileSizeForSet(List<string> textList)
        {
            // Starting at -1 means an empty list resolves through the default case, giving
            // TokenNineLetter.
            var maxLength = -1;
            
            foreach (var value in textList)
            {
                // Null entries count as length 0 and do not throw.
                var len = value?.Length ?? 0;
                if (len > maxLength) maxLength = len;
            }

            // Sizing the whole set by its longest entry keeps every token in a level the same
            // size. For example, "a", "cat" and "house" all become TokenFiveLetter.
            return GetTokenSizeBasedOnTextLength(maxLength);
        }
        
         /// <summary>
        /// Resolves the actual addressable key for the TokenSize, which designates which token will be loaded.
        /// </summary>
        /// <param name="size">The size of the Token</param>
        /// <param name="tokenType">The type of the Token</param>
        internal static string DetermineTokenAddressableKey(TokenSize size, TokenType tokenType)
        {
            // 2D tokens use one prefab whatever the size, so the size is ignored for them.
            if (tokenType == TokenType.TwoD)
            {
                return TokenSizeAddressableKeys.Token2d;
            }
            
            // Teaching tokens have one prefab per length. Other types use the shared legacy keys.
            // Unknown sizes fall through to the nine-letter keys.
            return size switch
            {
                TokenSize.TokenOneLetter => tokenType == TokenType.Teaching
                    ? TokenSizeAddressableKeys.TokenOneLetterTeaching
                    : TokenSizeAddressableKeys.TokenOneLetter,
                TokenSize.TokenTwoLetter => tokenType == TokenType.Teaching
                    ? TokenSizeAddressableKeys.TokenTwoLetterTeaching
                    : TokenSizeAddressableKeys.TokenTwoLetter,
                TokenSize.TokenThreeLetter => tokenType == TokenType.Teaching
                    ? TokenSizeAddressableKeys.TokenThreeLetterTeaching
                    : TokenSizeAddressableKeys.TokenThreeLetter,
                TokenSize.TokenFourLetter => tokenType == TokenType.Teaching
                    ? TokenSizeAddressableKeys.TokenFourLetterTeaching
                    : TokenSizeAddressableKeys.TokenFourLetter,
                TokenSize.TokenFiveLetter => tokenType == TokenType.Teaching
                    ? TokenSizeAddressableKeys.TokenFiveLetterTeaching
                    : TokenSizeAddressableKeys.TokenFiveLetter,
                TokenSize.TokenSixLetter => tokenType == TokenType.Teaching
                    ? TokenSizeAddressableKeys.TokenSixLetterTeaching
                    : TokenSizeAddressableKeys.TokenSixLetter,
                TokenSize.TokenSevenLetter => tokenType == TokenType.Teaching
                    ? TokenSizeAddressableKeys.TokenSevenLetterTeaching
                    : TokenSizeAddressableKeys.TokenSevenLetter,
                TokenSize.TokenEightLetter => tokenType == TokenType.Teaching
                    ? TokenSizeAddressableKeys.TokenEightLetterTeaching
                    : TokenSizeAddressableKeys.TokenEightLetter,
                _ => tokenType == TokenType.Teaching
                    ? TokenSizeAddressableKeys.TokenNineLetterTeaching
                    : TokenSizeAddressableKeys.TokenNineLetter,
            };
        }
    }
}
