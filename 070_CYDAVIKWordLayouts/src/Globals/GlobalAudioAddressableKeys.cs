/*
 * Keys for three shared voice-over lines; as consts their values are compiled into every
 * referencing assembly.
 */
namespace CYDAVIK.WordLayouts.Globals
{
    public static class GlobalAudioAddressableKeys
    {
        public const string GlobalVoLetsDoThisTogether = "GlobalVo_LetsDoThisTogether";
        public const string GlobalVoNiceTryTryAgain = "GlobalVo_NiceTryTryAgain";
        public const string GlobalVoNotQuite = "GlobalVo_NotQuite";
    }
}
