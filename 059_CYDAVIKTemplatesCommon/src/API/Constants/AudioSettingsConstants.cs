using CYDAVIK.AudioService;

namespace CYDAVIK.TemplatesCommon.API.Constants
{
    /// <summary>
    /// Mixer groups the template rounds play their audio on.
    /// </summary>
    public static class AudioSettingsConstants
    {
        public const MixerGroupNames AudioMixerVoGroupName = MixerGroupNames.VO;
    }
}
