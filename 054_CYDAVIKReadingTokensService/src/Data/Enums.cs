/*
 * Defines the enums that describe a token's animation state, letter-count size, rendering type and
 * material color.
 */
namespace CYDAVIK.Reading.TokensService.Data
{
    public enum TokenAnimationType
    {
        None = 0,
        Idle = 1,
        Tapped = 2,
        Dragging = 3,
        Dropped = 4,
        CorrectAnswer = 5,
        PersistentCorrectAnswer = 6,
        WrongAnswer = 7,
        PersistentSelect = 8,
        Wiggle = 9
    }

    public enum TokenSize
    {
        /// <summary>
        /// Values are zero-based, so each value equals its letter count minus one; for example,
        /// TokenFourLetter is 3.
        /// </summary>
        TokenOneLetter = 0,
        TokenTwoLetter = 1,
        TokenThreeLetter = 2,
        TokenFourLetter = 3,
        TokenFiveLetter = 4,
        TokenSixLetter = 5,
        TokenSevenLetter = 6,
        TokenEightLetter = 7,
        TokenNineLetter = 8,

    }
    
    public enum TokenType
    {
        ThreeD,
        TwoD,
        Teaching
    }
    
    public enum TokenMaterialColor
    {
        Blue = 0,
        Cyan = 1,
        Green = 2,
        Orange = 3,
        Pink = 4,
        Purple = 5,
        Red = 6,
        Yellow = 7,
        /// <summary>
        /// None and Random come after the eight concrete colors, which use 0 to 7.
        /// </summary>
        None = 8,
        Random = 9,

    }
}
