/*
 * Names two tilesets and declares a service that holds the active one plus an asset name.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    public enum TilesetEnum
    {
        Spring = 0,
        Winter = 1
    }
    public interface ITilesetService
    {
        void Init();
        TilesetEnum ActiveTileset { get; set; }
        string GetAssetName { get; }
    }
}
