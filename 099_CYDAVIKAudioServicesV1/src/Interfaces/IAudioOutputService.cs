using CYDAVIK.AudioServices.V1.Core;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.AudioServices.V1.Interfaces
{
    /// <summary>
    /// Routes mixers, sources and sounds into the group of an output channel.
    /// </summary>
    public interface IAudioOutputService
    {
        void OutputAudioMixerToChannel(AudioMixer mixer, AudioOutputChannel channel);
        void OutputAudioSourceToChannel(AudioSource source, AudioOutputChannel channel);
        void OutputISoundToChannel(ISound sound, AudioOutputChannel channel);
    }

    /// <summary>
    /// The app-wide audio service; the reading app binds it and plays through game sound banks.
    /// </summary>
    public interface IAudioService
    {
    }
}
