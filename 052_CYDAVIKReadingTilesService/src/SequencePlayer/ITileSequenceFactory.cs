/*
 * Builds sequence players for four reading styles. Each create method takes the data type for its
 * own style and returns the matching player type, so callers choose the method that fits their
 * data.
 */
namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public interface ITileSequenceFactory
    {
        TileSequencePlayerSeqmentedRead CreateTileSequencePlayerSegmentedRead(TileSequenceDataSegmentedRead tileSequenceDataSegmentedRead);
        TileSequencePlayerElongatedRead CreateTileSequencePlayerElongatedRead(TileSequenceDataElongatedRead tileSequenceDataElongatedRead);
        TileSequencePlayerNormalRead CreateTileSequencePlayerNormalRead(TileSequenceDataNormalRead tileSequenceDataNormalRead);
        TileSequencePlayerOnsetRimeRead CreateTileSequencePlayerOnsetRimeRead(TileSequenceDataOnsetRimeRead tileSequenceDataOnsetRimeRead);
    }
}
