/*
 * Holds one word tile's label and voice-over and binds it to the tile it animates.
 */
using CYDAVIK.Reading.TilesService.Services;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily.Tile
{
    public class WordFamilyTileInfo : WordFamilyTileBase
    {
        public void Init(string label, string wordVO, global::CYDAVIK.Reading.TilesService.Services.Tile tile)
        {
            Label = label;
            AudioVO = wordVO;
            _tile = tile;
        }
    }
}
