/*
 * Voice-over keys for Elkonin test wrong-answer feedback. Every value shares one prefix and ends
 * with the phrase its constant name spells after the WAF_ tag, so either can be found from the
 * other.
 */
namespace CYDAVIK.WordLayouts.Widgets.Elkonin
{
    public static class GlobalVONames
    {
        public const string WAF_ChangeThisSound = "Elkonin_Test_WAFB_ChangeThisSound";
        public const string WAF_ListenToTheSoundsInTheWord = "Elkonin_Test_WAFB_ListenToTheSoundsInTheWord";
        public const string WAF_TakeAwayThisSound = "Elkonin_Test_WAFB_TakeAwayThisSound";
        public const string WAF_ThatDoesntSoundRight = "Elkonin_Test_WAFB_ThatDoesntSoundRight";
        public const string WAF_ThatDoesntSoundRightTryAgain = "Elkonin_Test_WAFB_ThatDoesntSoundRightTryAgain";
        public const string WAF_ThisIsTheCorrectAnswer = "Elkonin_Test_WAFB_ThisIsTheCorrectAnswer";
        public const string WAF_ToMakeTheWord = "Elkonin_Test_WAFB_ToMakeTheWord";
        public const string WAF_ToThisSound = "Elkonin_Test_WAFB_ToThisSound";
        public const string WAF_WhichSoundDoWeTakeAwayFromTheWord = "Elkonin_Test_WAFB_WhichSoundDoWeTakeAwayFromTheWord";
    }
}
