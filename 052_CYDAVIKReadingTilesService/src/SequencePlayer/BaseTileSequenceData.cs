/*
 * Holds the tiles a sequence player animates and its type, NormalRead unless set.
 */
using System.Collections.Generic;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public class BaseTileSequenceData
    {
        public List<ITile> Tiles { get; internal set; }
        public TileSequenceType SequenceType { get; internal set; } = TileSequenceType.NormalRead;
    }
}
