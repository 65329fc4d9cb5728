namespace CYDAVIK.Reading.TokensService.Data
{
    /// <summary>
    /// TokenSize is used to determine the size of the tile given the length of the value on the tile itself.
    /// </summary>
    public enum TokenSize
    {
        #region Token Sizes

        /// <summary>
        /// The order runs from the shortest text to the longest. Any length over nine uses
        /// TokenNineLetter.
        /// </summary>
        TokenOneLetter,
        TokenTwoLetter,
        TokenThreeLetter,
        TokenFourLetter,
        TokenFiveLetter,
        TokenSixLetter,
        TokenSevenLetter,
        TokenEightLetter,
        TokenNineLetter,

        #endregion
    }
}
