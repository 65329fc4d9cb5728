using CYDAVIK.AudioServices.V1.Core;

namespace CYDAVIK.AudioServices.V1.Interfaces
{
    /// <summary>
    /// How a sound of a bank is made and played.
    /// </summary>
    public interface ISoundConfig
    {
        string SoundName { get; }
        string Layer { get; }
        bool Loop { get; }
        bool DestroyOnComplete { get; }
        float PitchMin { get; }
        float PitchMax { get; }
        float VolumeMin { get; }
        float VolumeMax { get; }
        float Time { get; }
        AudioOverlapType OverlapType { get; }
        AudioOutputChannel OutputChannel { get; }
        AudioClipPlayOrder ClipPlayOrder { get; }
    }
}
