using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Audio.Models
{
    /// <summary>
    /// A game's mixer bound to one output channel: its sounds play through the mixer's Master group,
    /// its exposed "{Channel}Volume" holds the channel's volume in decibels, and muting keeps the
    /// volume set apart so unmuting restores it.
    /// </summary>
    public class RuntimeAudioChannel
    {
        private const float _silentDecibels = -80f;

        private readonly string _volumeParameter;
        private float _normalizedVolume = 1f;

        public RuntimeAudioChannel(GameAudioOutputChannel outputChannel, AudioMixer audioMixer)
        {
            OutputChannel = outputChannel;
            AudioMixer = audioMixer;
            _volumeParameter = outputChannel + "Volume";
        }

        public GameAudioOutputChannel OutputChannel { get; }
        public AudioMixer AudioMixer { get; }
        public bool IsPaused { get; set; }
        public bool IsMuted { get; private set; }

        public AudioMixerGroup MixerGroup
        {
            get
            {
                AudioMixerGroup[] groups = AudioMixer.FindMatchingGroups("Master");
                return groups != null && groups.Length > 0 ? groups[0] : null;
            }
        }

        public void SetNormalizedVolume(float volume)
        {
            _normalizedVolume = Mathf.Clamp01(volume);
            ApplyVolume();
        }

        public void Mute(bool toMute)
        {
            IsMuted = toMute;
            ApplyVolume();
        }

        private void ApplyVolume()
        {
            float decibels = IsMuted || _normalizedVolume <= 0f ? _silentDecibels : Mathf.Max(_silentDecibels, 20f * Mathf.Log10(_normalizedVolume));
            AudioMixer.SetFloat(_volumeParameter, decibels);
        }
    }
}
