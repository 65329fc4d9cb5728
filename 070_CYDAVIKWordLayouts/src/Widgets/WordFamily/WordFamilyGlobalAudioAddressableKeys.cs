/*
 * Keys for the word family builder: three prompt keys, a correct-answer key, three numbered
 * wrong-answer keys, two keys named as the first and last halves of the third wrong-answer step,
 * and a tile-join sound key.
 */
namespace CYDAVIK.WordLayouts.Widgets.WordFamily
{
    public static class WordFamilyGlobalAudioAddressableKeys
    {
        public const string PROMPT_1HALF = "WordFamiliesBuilder_Prompt_1Half";
        public const string FAMILY = "WordFamiliesBuilder_Family";
        public const string BUILD = "WordFamiliesBuilder_Build";

        public const string CAFB_WordsInThe = "WordFamiliesBuilder_CAF_2a";
        public const string WAFB1 = "WordFamiliesBuilder_WAF1_Global";
        public const string WAFB2 = "WordFamiliesBuilder_WAF2_Global";
        public const string WAFB3 = "WordFamiliesBuilder_WAF3_Global";

        public const string WAFB3_FirstHalf = "WordFamiliesBuilder_WAF3_Dataset_2a";
        public const string WAFB3_LastHalf = "WordFamiliesBuilder_WAF3_Dataset_2c";

        public const string Join_Tiles = "WordFamiliesBuilder_tileJoin_sfx";
    }
}
