namespace CYDAVIK.Reading.TilesService.Data
{
    /// <summary>
    /// Random and AnimalToken follow the eight concrete colours, so they are not plain colour
    /// entries.
    /// </summary>
    public enum TileMaterialColor
    {
        Blue,
        Cyan,
        Green,
        Orange,
        Pink,
        Purple,
        Red,
        Yellow,
        Random,
        AnimalToken,
        Wood, ETaxi, Neutral // materials of the word layouts' own tiles
    }
}
