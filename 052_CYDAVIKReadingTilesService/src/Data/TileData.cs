/*
 * Holds the input for building one tile: its text, size, phoneme, color and scale. Color defaults
 * to Random and scale to one.
 */
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService.Helpers;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.Data
{
    public class TileData
    {
        #region Properties
        public string Text { get; set; }
        public TileSize TileSize { get; private set; }
        public PhonemeType PhonemeType { get; set; }
        public TileMaterialColor TileMaterialColor { get; set; } = TileMaterialColor.Random;
        public Vector3 Scale { get; set; } = Vector3.one;
        #endregion
        
        #region Methods
        /// <summary>
        /// Derives the size from text length, e.g. "cat" (3) gives TileThreeLetter. A null text
        /// throws on Length.
        /// </summary>
        public TileData(string text)
        {
            Text = text;
            TileSize = TileHelpers.GetTileSizeBasedOnTextLength(Text.Length);
        }

        /// <summary>
        /// Uses the given size as is, without checking it against the text length.
        /// </summary>
        public TileData(string text, TileSize tileSize)
        {
            Text = text;
            TileSize = tileSize;
        }
        #endregion
    }
}
