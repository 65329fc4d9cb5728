/*
 * Maps a TileSize to an unscaled width and height.
 */
using CYDAVIK.Reading.TilesService.Data;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Utilities
{
    public static class TileSizing
    {
        /// <summary>
        /// Every height is 4.75; widths are 3 for Tiny and Small, 4 for Medium and Large, 6 for
        /// Sentence and 7 for Word and the Yelp phases. Any other size gives Vector2.zero.
        /// WCTileAnchor keeps its own narrower table instead of calling this one.
        /// </summary>
        public static Vector2 UnscaledTileRectSize(TileSize tileSize)
        {
            switch (tileSize)
            {
                case TileSize.Tiny:
                    return new Vector2(3f, 4.75f);
                case TileSize.Small:
                    return new Vector2(3f, 4.75f);
                    
                    
                case TileSize.Medium:
                    return new Vector2(4f, 4.75f);
                    
                    
                case TileSize.Large:
                    return new Vector2(4f, 4.75f);
                    
                    
                case TileSize.Sentence:
                    return new Vector2(6f, 4.75f);
                    
                case TileSize.Word:
                    return new Vector2(7f, 4.75f);
                    
                case TileSize.YelpPhase3:
                    return new Vector2(7f, 4.75f);
                    
                case TileSize.YelpPhase4:
                    return new Vector2(7f, 4.75f);
                case TileSize.YelpPhase5:
                    return new Vector2(7f, 4.75f);

                default:
                    return default;
            }
        }
    }
}
