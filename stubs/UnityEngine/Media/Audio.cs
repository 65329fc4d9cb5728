// Stand-in for UnityEngine.AudioSource and AudioClip: silent playback that lasts the clip's length
// in frame-loop time (isPlaying, time), so that code waiting for the end of a sound goes on.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        ACC = 1,
        AIFF = 2,
        IT = 10,
        MOD = 12,
        MPEG = 13,
        OGGVORBIS = 14,
        S3M = 17,
        WAV = 20,
        XM = 21,
        XMA = 22,
        VAG = 23,
        AUDIOQUEUE = 24
    }

    public enum FFTWindow
    {
        Rectangular = 0,
        Triangle = 1,
        Hamming = 2,
        Hanning = 3,
        Blackman = 4,
        BlackmanHarris = 5
    }

    public sealed class AudioClip : Object
    {
        internal float _length = 1f;
        internal int _frequency = 44100;
        internal int _channels = 1;

        public float length { get { return _length; } }
        public int frequency { get { return _frequency; } }
        public int channels { get { return _channels; } }
        public int samples { get { return (int)(_length * _frequency); } }

        /// <summary>
        /// Arguments are not checked and stream is ignored; Unity throws ArgumentException when
        /// lengthSamples, channels or frequency is not positive, whereas a frequency of 0 here
        /// gives a length that is not finite.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _length = (float)lengthSamples / frequency, _channels = channels, _frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private float _time;
        private float _playLength;
        private bool _playing;
        private bool _paused;
        private bool _hooked;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying { get { return _playing && !_paused; } }

        public float time
        {
            get { return _time; }
            set { _time = value; }
        }

        public void Play()
        {
            if (ReferenceEquals(clip, null))
            {
                return;
            }
            _time = 0f;
            Start(clip.length);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        // A one-shot does not change clip; the source plays until the longest sound it was given ends.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!ReferenceEquals(clip, null))
            {
                if (!_playing)
                {
                    _time = 0f;
                }
                // Here a one-shot resets time when idle, keeps isPlaying true and repeats while
                // loop is on; in Unity one-shots ignore loop.
                Start(Math.Max(_playing ? _playLength : 0f, _time + clip.length));
            }
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _time = 0f;
        }

        public void Pause() { _paused = _playing; }
        public void UnPause() { _paused = false; }

        // Silence: every band is zero.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            // Any buffer length is accepted; Unity requires a power of two from 64 to 8192.
            Array.Clear(samples, 0, samples.Length);
        }

        // Plays until time reaches endTime.
        private void Start(float endTime)
        {
            _playLength = endTime;
            _playing = true;
            _paused = false;
            if (!_hooked)
            {
                _hooked = true;
                EngineLoop.Update += Tick;
            }
        }

        private void Tick()
        {
            if (this == null)
            {
                EngineLoop.Update -= Tick;
                return;
            }
            if (!_playing || _paused || !isActiveAndEnabled)
            {
                return;
            }
            _time += Time.unscaledDeltaTime * Math.Abs(pitch);
            if (_time < _playLength)
            {
                return;
            }
            if (loop && _playLength > 0f)
            {
                _time %= _playLength;
                return;
            }
            Stop();
        }
    }
}
