/*
 * Keys for word-association feedback: one correct-answer key and three numbered wrong-answer keys.
 */
namespace CYDAVIK.WordLayouts.Globals
{
    public static class WordAssociationGlobalAudioAddressableKeys
    {      
        public const string CAFB = "WordAssociation_CAF_Global";
        public const string WAFB1 = "WordAssociation_WAF1_Global";
        public const string WAFB2 = "WordAssociation_WAF2_Global";
        public const string WAFB3 = "WordAssociation_WAF3_Global";        
    }
}
