/*
 * Sound-effect keys shared across word layouts. As const strings they are inlined into callers, so
 * changing one means recompiling dependents. BlurtYay and TileYay hold the same string, so both
 * select the same sound.
 */
namespace CYDAVIK.WordLayouts.Globals
{
    public static class GlobalSFXAudioAddressableKeys
    {
        public const string CorrectSubmit = "SFXCorrectSubmit";
        public const string IncorrectSubmit = "SFXIncorrectSubmit";
        public const string Drop = "SFXDrop";
        public const string BlurtMove = "SFXBlurtMove";
        public const string BlurtGroupAww = "SFXBlurtGroupAww";
        public const string BlurtDisappointed = "SFXBlurtDisappointed";
        public const string BlurtYay = "SFXTileYay";
        public const string ManipulativePickup = "SFXManipulativePickup";
        public const string ObjectPickup = "SFXObjectPickup";
        public const string TileMove = "SFXTileMove";
        public const string TileYay = "SFXTileYay";
        public const string TileDisappointed = "SFXTileDisappointed";
        public const string AnswerSubmission = "SFXAnswerSubmission";
    }
}
