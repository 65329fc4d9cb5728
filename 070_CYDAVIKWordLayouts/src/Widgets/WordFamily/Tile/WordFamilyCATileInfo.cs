/*
 * Holds the display and audio data for one tile that carries a correct answer and a narrator
 * voice-over, and binds it to the tile whose animations it plays.
 */
using CYDAVIK.Reading.TilesService.Services;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily.Tile
{
    public class WordFamilyCATileInfo : WordFamilyTileBase
    {
        public string CorrectAnswer { get; private set; }
        public string NarratorVO { get; private set; }
        
        /// <summary>
        /// Sets every field at once; until this runs, _tile is null and the inherited animation
        /// methods cannot run.
        /// </summary>
        public void Init(string label, string wordVO, string narratorVO, string correctAnswer, global::CYDAVIK.Reading.TilesService.Services.Tile tile)
        {
            Label = label;
            AudioVO = wordVO;
            NarratorVO = narratorVO;
            CorrectAnswer = correctAnswer;
            _tile = tile;
        }
    }
}
