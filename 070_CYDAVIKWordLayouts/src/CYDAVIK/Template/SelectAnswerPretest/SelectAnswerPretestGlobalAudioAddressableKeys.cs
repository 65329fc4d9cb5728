/*
 * Keys for the select-answer pretest: one correct-answer feedback, three numbered wrong-answer
 * feedback keys and one selection sound-effect key.
 */
namespace CYDAVIK.Template.SelectAnswerPretest
{
    public static class SelectAnswerPretestGlobalAudioAddressableKeys
    {
        public const string CAFB = "SelectAnswerPretest_CAF_Global";
        public const string WAFB1 = "SelectAnswerPretest_WAF1_Global";
        public const string WAFB2 = "SelectAnswerPretest_WAF2_Global";
        public const string WAFB3 = "SelectAnswerPretest_WAF3_Global";

        public const string SFX_Selection = "SFXSelectAnswerPretest_Selection";
    }
}
