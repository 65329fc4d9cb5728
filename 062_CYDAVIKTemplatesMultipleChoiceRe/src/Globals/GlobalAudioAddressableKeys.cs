/*
 * Addressable keys for feedback voice lines and sound effects. The Blurts, Tiles and Images sets
 * each hold one correct-answer key and three wrong-answer keys. All three sets use the same key
 * strings, so one manipulative type can be pointed at its own clips by editing only its set. The
 * sfx keys come as a standard pair and a Dino pair for correct and wrong answers.
 */
namespace CYDAVIK.TemplatesMultipleChoiceReading.Globals
{
    public static class GlobalAudioAddressableKeys
    {
        public const string BlurtsWrongAnswerFeedback1 = "Global_WAF1_HmmThatsNotRight";
        public const string BlurtsWrongAnswerFeedback2 = "Global_WAF2_NotQuite";
        public const string BlurtsWrongAnswerFeedback3 = "Global_WAF3_LetsTryThisTogether";
        public const string BlurtsCorrectAnswerFeedback = "Global_CAF_Thats_right";
        
        public const string TilesWrongAnswerFeedback1 = "Global_WAF1_HmmThatsNotRight";
        public const string TilesWrongAnswerFeedback2 = "Global_WAF2_NotQuite";
        public const string TilesWrongAnswerFeedback3 = "Global_WAF3_LetsTryThisTogether";
        public const string TilesCorrectAnswerFeedback = "Global_CAF_Thats_right";
        
        public const string ImagesWrongAnswerFeedback1 = "Global_WAF1_HmmThatsNotRight";
        public const string ImagesWrongAnswerFeedback2 = "Global_WAF2_NotQuite";
        public const string ImagesWrongAnswerFeedback3 = "Global_WAF3_LetsTryThisTogether";
        public const string ImagesCorrectAnswerFeedback = "Global_CAF_Thats_right";

        public const string CorrectAnswerSfx = "sfx_CA";
        public const string WrongAnswerSfx = "sfx_WA";
        public const string DinoCorrectAnswerSfx = "sfx_CA_Dino";
        public const string DinoWrongAnswerSfx = "sfx_WA_Dino";
        public const string WAFB1_TryAgain = "Global_WAF1_TryAgain";
        public const string WAFB2_NiceTry = "Global_WAF2_NiceTry";
    }
}
