/*
 * Lists the four reading styles the factory builds players for.
 */
namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public enum TileSequenceType
    {
        SegmentedRead,
        ElongatedRead,
        NormalRead,
        OnsetRimeRead,
    }
}
