namespace CYDAVIK.TemplatesCommon.Services
{
    /// <summary>
    /// Addressable keys of the sound effects shared by the template rounds.
    /// </summary>
    public static class GeneralSfxAudioConfig
    {
        public const string AnswerSubmission = "SFX_AnswerSubmission";
    }
}
