/*
 * Routes audio mixers, audio sources and game sounds to output channels. It converts game-SDK
 * types into audio-service types and passes the calls to the injected audio output service.
 */
using CYDAVIK.AudioServices.V1.Core;
using CYDAVIK.AudioServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.Games.Sounds
{
    public class GameVolumeOutputService : IGameAudioOutputService
    {
        [Inject]
        private IAudioOutputService _audioOutputService;

        public void OutputAudioMixerToChannel(AudioMixer mixer, GameAudioOutputChannel channel)
        {
            _audioOutputService.OutputAudioMixerToChannel(mixer, GetRawChannel(channel));
        }

        public void OutputAudioSourceToChannel(AudioSource source, GameAudioOutputChannel channel)
        {
            _audioOutputService.OutputAudioSourceToChannel(source, GetRawChannel(channel));
        }

        public void OutputISoundToChannel(IGameSound sound, GameAudioOutputChannel channel)
        {
            _audioOutputService.OutputISoundToChannel(GetRawSound(sound), GetRawChannel(channel));
        }

        private static ISound GetRawSound(IGameSound sound)
        {
            // Only a GameSound carries a raw sound; any other IGameSound yields null, which is
            // passed on to the output service unchanged.
            return (sound as GameSound)?.Sound;
        }

        private static AudioOutputChannel GetRawChannel(GameAudioOutputChannel channel)
        {
            // Casts by numeric value, so the game channel enum must keep the same values as the
            // audio-service channel enum.
            return (AudioOutputChannel)channel;
        }
    }
}
