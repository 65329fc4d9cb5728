/*
 * Keys for sorting feedback: one correct-answer key, wrong-answer keys for nice-try,
 * partial-correct and continue cases in a general set and in a letter-pattern set, and two keys
 * for the third wrong-answer step.
 */
namespace CYDAVIK.WordLayouts.Globals
{
    public static class SortingGlobalAudioAddressableKeys
    {
        public const string CAFB = "Sorting_CAF_Global";

        public const string WAFB_NiceTry = "Sorting_WAFB_NiceTry";
        
        public const string WAFB1_PartialCorrect = "Sorting_WAFB1_PartialCorrect";
        
        public const string WAFB1_Continue = "Sorting_WAFB1_Continue";

        public const string WAFB1_LetterPattern_NiceTry = "Sorting_LetterPattern_WAF1_Nicetry";
        
        public const string WAFB1_LetterPattern_PartialCorrect = "Sorting_LetterPattern_WAF1_PartialCorrect";
        
        public const string WAFB1_LetterPattern_Continue = "Sorting_LetterPattern_WAF1_Continue";
 
        public const string WAFB3_HereAreCorrectAnswers = "Sorting_WAFB3_HereAreCorrectAnswers";
        public const string WAFB3_LetsDoThisTogether = "Sorting_WAFB3_LetsDoThisTogether";
    }
}
