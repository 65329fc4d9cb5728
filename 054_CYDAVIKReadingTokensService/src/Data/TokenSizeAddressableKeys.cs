/*
 * Addressable keys for token prefabs, chosen by TokenHelpers from a token's size and type:
 * teaching tokens have one prefab per letter count, legacy tokens share four prefabs across nine
 * sizes, and 2D tokens use a single prefab for every size.
 */
namespace CYDAVIK.Reading.TokensService.Data
{
    internal class TokenSizeAddressableKeys
    {
        #region Teaching

        public const string TokenOneLetterTeaching = "TeachingToken_1_Letter";
        public const string TokenTwoLetterTeaching = "TeachingToken_2_Letter";
        public const string TokenThreeLetterTeaching = "TeachingToken_3_Letter";
        public const string TokenFourLetterTeaching = "TeachingToken_4_Letter";
        public const string TokenFiveLetterTeaching = "TeachingToken_5_Letter";
        public const string TokenSixLetterTeaching = "TeachingToken_6_Letter";
        public const string TokenSevenLetterTeaching = "TeachingToken_7_Letter";
        public const string TokenEightLetterTeaching = "TeachingToken_8_Letter";
        public const string TokenNineLetterTeaching = "TeachingToken_9_Letter";
        #endregion
        
        #region Legacy
        
        /// <summary>
        /// Several legacy sizes share a key, e.g. one and two letters both load the size-1 prefab,
        /// and six through nine letters all load the size-4 prefab.
        /// </summary>
        public const string TokenOneLetter = "Token_Size_1_Supports_2_Letters";
        public const string TokenTwoLetter = "Token_Size_1_Supports_2_Letters";
        public const string TokenThreeLetter = "Token_Size_2_Supports_4_Letters";
        public const string TokenFourLetter = "Token_Size_2_Supports_4_Letters";
        public const string TokenFiveLetter = "Token_Size_3_Supports_5_Letters";
        public const string TokenSixLetter = "Token_Size_4_Supports_9_Letters";
        public const string TokenSevenLetter = "Token_Size_4_Supports_9_Letters";
        public const string TokenEightLetter = "Token_Size_4_Supports_9_Letters";
        public const string TokenNineLetter = "Token_Size_4_Supports_9_Letters";
        
        #endregion

        #region 2D
        /// <summary>
        /// Returned for TwoD tokens before size is checked, so size has no effect on which prefab
        /// loads.
        /// </summary>
        public const string Token2d = "Token2d";
        #endregion
    }
}
