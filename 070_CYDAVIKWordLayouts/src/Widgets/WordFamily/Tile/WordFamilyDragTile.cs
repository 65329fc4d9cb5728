/*
 * A draggable item that carries the WordFamilyTileInfo whose animations the drag schema plays.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily.Tile
{
    public class WordFamilyDragTile : DragItemBase
    {
        private WordFamilyTileInfo _tileInfo;
        public WordFamilyTileInfo TileInfo => _tileInfo;

        /// <summary>
        /// TileInfo stays null until this runs, and the drag schema reads it on drag.
        /// </summary>
        public void Init(WordFamilyTileInfo tileInfo)
        {
            _tileInfo = tileInfo;
        }

        protected override void OnInit()
        {
        }
    }
}
