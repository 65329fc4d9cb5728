using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Audio.Models
{
    /// <summary>
    /// A game sound being played under its key (the sound's name). Completed resolves when a play
    /// ends by itself, or at the first loop of a looping sound; Stop leaves it pending, so a cancel
    /// can still fail it.
    /// </summary>
    public class RuntimeGameSound
    {
        public static readonly RuntimeGameSound Empty = new RuntimeGameSound(null, null);

        private readonly IGameSound _sound;

        public RuntimeGameSound(IGameSound sound, IGameSoundConfig config)
        {
            _sound = sound;
            Config = config;
            Completed = new Promise();
            if (_sound != null)
            {
                _sound.Completed += OnSoundEnded;
                _sound.Looped += OnSoundEnded;
            }
        }

        public IGameSound Sound => _sound;
        public IGameSoundConfig Config { get; }
        public IPromise Completed { get; }
        public string Key => _sound != null ? _sound.SoundName : string.Empty;
        public bool IsLooping => _sound != null && _sound.Loop;

        public bool IsEmpty()
        {
            return _sound == null;
        }

        public void SetRuntimeAudioChannel(RuntimeAudioChannel runtimeAudioChannel)
        {
            var mixerGroup = runtimeAudioChannel.MixerGroup;
            if (mixerGroup != null && !_sound.IsDestroyed)
            {
                _sound.SetAudioMixerGroup(mixerGroup);
            }
        }

        public void Play()
        {
            if (!_sound.IsDestroyed)
            {
                _sound.Play();
            }
        }

        public void Pause(bool toPause)
        {
            if (_sound.IsDestroyed)
            {
                return;
            }
            if (toPause)
            {
                _sound.Pause();
            }
            else if (!_sound.IsPlaying)
            {
                // A sound registered on a paused channel was never started; resuming starts it.
                if (_sound.AudioSource != null && _sound.AudioSource.time > 0f)
                {
                    _sound.Unpause();
                }
                else
                {
                    _sound.Play();
                }
            }
        }

        public void Stop()
        {
            if (!_sound.IsDestroyed)
            {
                _sound.Stop();
            }
        }

        private void OnSoundEnded(object sender, System.EventArgs args)
        {
            Completed.Resolve();
        }
    }
}
