/*
 * Gives one-letter to nine-letter tile sizes the values 0 through 8, then lays five further naming
 * schemes over those same values. Each scheme pins only its first name to TileOneLetter and counts
 * up from there.
 */
namespace CYDAVIK.Reading.TilesService.Data
{
    public enum TileSize
    {
        TileOneLetter,
        TileTwoLetter,
        TileThreeLetter,
        TileFourLetter,
        TileFiveLetter,
        TileSixLetter,
        TileSevenLetter,
        TileEightLetter,
        TileNineLetter,
        // The names the word layouts use for the same nine sizes, in the same order
        Size50 = TileOneLetter, Size100, Size150, Size200, Size250, Size300, Size350, Size400, Size450,
        Size1 = TileOneLetter, Size2, Size3, Size4, Size5, Size6, Size7, Size8, Size9,
        XXS = TileOneLetter, XS, S, M, L, XL, XXL, XXXL, XXXXL,
        OneLetterSquare = TileOneLetter, TwoLetterSquare, ThreeLetterSquare, FourLetterRect, FiveLetterRect, SixLetterRect, SevenLetterRect, EightLetterRect, NineLetterRect,
        Tiny = TileOneLetter, Small, Medium, Large, Sentence, Word, YelpPhase3, YelpPhase4, YelpPhase5
    }
}
