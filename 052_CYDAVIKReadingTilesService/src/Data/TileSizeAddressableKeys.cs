/*
 * Addressable keys for tile prefabs: one wide key and one standard key for each letter count from
 * one to nine.
 */
namespace CYDAVIK.Reading.TilesService.Data
{
    internal class TileSizeAddressableKeys
    {
        /// <summary>
        /// Each wide key is distinct, so every letter count loads its own wide prefab.
        /// </summary>
        public const string TileOneLetterWide = "Tile_Letter_1";
        public const string TileTwoLetterWide = "Tile_Letter_2";
        public const string TileThreeLetterWide = "Tile_Letter_3";
        public const string TileFourLetterWide = "Tile_Letter_4";
        public const string TileFiveLetterWide = "Tile_Letter_5";
        public const string TileSixLetterWide = "Tile_Letter_6";
        public const string TileSevenLetterWide = "Tile_Letter_7";
        public const string TileEightLetterWide = "Tile_Letter_8";
        public const string TileNineLetterWide = "Tile_Letter_9";
        
        /// <summary>
        /// Standard keys share prefabs. Counts 1–2 share one key, 3–4 share another, 5 has its own,
        /// and 6–9 share a fourth, so several constants hold equal strings. Changing one of a
        /// shared pair affects only that count.
        /// </summary>
        public const string TileOneLetter = "Tile_Size_1_Supports_2_Letters";
        public const string TileTwoLetter = "Tile_Size_1_Supports_2_Letters";
        public const string TileThreeLetter = "Tile_Size_2_Supports_4_Letters";
        public const string TileFourLetter = "Tile_Size_2_Supports_4_Letters";
        public const string TileFiveLetter = "Tile_Size_3_Supports_5_Letters";
        public const string TileSixLetter = "Tile_Size_4_Supports_9_Letters";
        public const string TileSevenLetter = "Tile_Size_4_Supports_9_Letters";
        public const string TileEightLetter = "Tile_Size_4_Supports_9_Letters";
        public const string TileNineLetter = "Tile_Size_4_Supports_9_Letters";
    }
}
