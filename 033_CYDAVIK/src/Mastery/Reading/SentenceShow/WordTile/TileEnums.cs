namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /// <summary>
    /// Tile sizes in the order of TileSetupInfo.Prefabs, which the factory indexes by this value.
    /// </summary>
    internal enum TileSize
    {
        Small,
        Medium,
        Large,
        Bonus
    }

    /// <summary>
    /// Names of the tile animator's bool parameters, set through SentenceShowTile.SetBool.
    /// </summary>
    internal enum TileBool
    {
        Drag,
        Passed,
        toPlatform
    }
}
