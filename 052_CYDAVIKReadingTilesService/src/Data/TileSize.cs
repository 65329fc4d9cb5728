namespace CYDAVIK.Reading.TilesService.Data
{
    /// <summary>
    /// Members are ordered by letter count, so TileOneLetter is 0 and each value equals the count
    /// minus one.
    /// </summary>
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
        TileNineLetter
    }
}
