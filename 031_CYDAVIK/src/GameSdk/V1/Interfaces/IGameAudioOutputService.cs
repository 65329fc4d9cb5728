/*
 * Routes audio to a GameAudioOutputChannel at three levels: a whole AudioMixer, a single
 * AudioSource or an IGameSound.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public interface IGameAudioOutputService
    {
        void OutputAudioMixerToChannel(
            AudioMixer mixer,
            GameAudioOutputChannel channel);

        void OutputAudioSourceToChannel(
            AudioSource source,
            GameAudioOutputChannel channel);

        void OutputISoundToChannel(
            IGameSound sound,
            GameAudioOutputChannel channel);
    }
}
