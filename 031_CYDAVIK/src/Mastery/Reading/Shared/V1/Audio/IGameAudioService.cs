/*
 * Game audio service. Audio mixers are bound per output channel, and sounds play by key,
 * optionally from a named bank, either as a plain promise or as a GameSoundPromise from
 * PlayImmediately. Pausing, stopping, volume and muting work per sound, layer or channel, or on
 * all sounds at once, and Dispose ends the service's use.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio.Models;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Audio
{
    public interface IGameAudioService
    {
        void BindAudioMixer(GameAudioOutputChannel outputChannel, AudioMixer audioMixer);
        IPromise Play(string soundKey);
        IPromise Play(string soundKey, string soundBankKey);
        GameSoundPromise PlayImmediately(string soundKey);
        GameSoundPromise PlayImmediately(string soundKey, string soundBankKey);
		void Pause(string soundKey, bool toPause);
		void PauseAllInLayer(string layer, bool toPause);
		void PauseAllInChannel(GameAudioOutputChannel outputChannel, bool toPause);
		/// <summary>
		/// PauseAll and ResumeAll take no arguments, unlike the per-key, per-layer and per-channel
		/// pause methods that take a toPause flag.
		/// </summary>
		void PauseAll();
		void ResumeAll();
		bool IsPaused(GameAudioOutputChannel outputChannel);
        void Stop(string soundKey, bool warnIfNotPlaying = true);
		void StopAll();
        void StopAllInLayer(string layer);
        void StopAllInChannel(GameAudioOutputChannel outputChannel);
        void SetVolumeForChannel(GameAudioOutputChannel outputChannel, float volume);
        void MuteAllInChannel(GameAudioOutputChannel outputChannel, bool toMute);
        bool IsMuted(GameAudioOutputChannel outputChannel);
        void Dispose();
    }
}
