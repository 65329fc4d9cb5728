// Stand-in for UnityEngine.ParticleSystem and its modules: no particles; it plays for its duration in frame-loop time
// (or until stopped when it loops) and keeps the settings it is given.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private float _time;
        private bool _playing;
        private bool _paused;
        private bool _hooked;
        internal float _duration = 5f;
        internal bool _loop = true;
        internal MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        internal int _maxParticles = 1000;
        internal float _startSizeMultiplier = 1f;
        internal bool _emissionEnabled = true;
        internal MinMaxCurve _rateOverTime = new MinMaxCurve(10f);
        internal Burst[] _bursts = new Burst[0];
        internal Mesh _shapeMesh;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public bool isPlaying { get { return _playing && !_paused; } }
        public bool isPaused { get { return _paused; } }
        public bool isStopped { get { return !_playing; } }

        /// <summary>
        /// Child systems are not started in this stub, whereas Unity's Play starts them by default.
        /// </summary>
        public void Play()
        {
            if (!_playing)
            {
                _time = 0f;
            }
            _playing = true;
            _paused = false;
            if (!_hooked)
            {
                _hooked = true;
                EngineLoop.Update += Tick;
            }
        }

        /// <summary>
        /// Both arguments are ignored in this stub: child systems keep running and no particles are
        /// cleared, whereas Unity stops children when withChildren is true and removes live
        /// particles for StopEmittingAndClear.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            _playing = false;
            _paused = false;
        }

        public void Pause() { _paused = _playing; }
        /// <summary>
        /// Empty in this stub, which holds no particles, whereas Unity removes every live particle.
        /// </summary>
        public void Clear() { }

        private void Tick()
        {
            if (this == null)
            {
                EngineLoop.Update -= Tick;
                return;
            }
            if (!_playing || _paused || !gameObject.activeInHierarchy)
            {
                return;
            }
            _time += Time.deltaTime;
            if (!_loop && _time >= _duration)
            {
                Stop();
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public float duration { get { return _system._duration; } set { _system._duration = value; } }
            public bool loop { get { return _system._loop; } set { _system._loop = value; } }
            public MinMaxGradient startColor { get { return _system._startColor; } set { _system._startColor = value; } }
            public int maxParticles { get { return _system._maxParticles; } set { _system._maxParticles = value; } }
            public float startSizeMultiplier { get { return _system._startSizeMultiplier; } set { _system._startSizeMultiplier = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) { _system = system; }

            public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return _system._rateOverTime; } set { _system._rateOverTime = value; } }

            public void SetBurst(int index, Burst burst)
            {
                if (index >= _system._bursts.Length)
                {
                    System.Array.Resize(ref _system._bursts, index + 1);
                }
                _system._bursts[index] = burst;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system) { _system = system; }

            public Mesh mesh { get { return _system._shapeMesh; } set { _system._shapeMesh = value; } }
        }

        public struct Burst
        {
            private float _time;
            private short _count;

            public Burst(float _time, short _count)
            {
                this._time = _time;
                this._count = _count;
            }

            public float time { get { return _time; } set { _time = value; } }
        }

        public struct MinMaxCurve
        {
            private float _min;
            private float _max;
            private float _multiplier;
            private AnimationCurve _curveMin;
            private AnimationCurve _curveMax;

            public MinMaxCurve(float constant) : this(constant, constant) { }

            public MinMaxCurve(float min, float max)
            {
                _min = min;
                _max = max;
                _multiplier = 1f;
                _curveMin = null;
                _curveMax = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve) : this(multiplier, curve, curve) { }

            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max)
            {
                _min = 0f;
                _max = 0f;
                _multiplier = multiplier;
                _curveMin = min;
                _curveMax = max;
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            private Color _colorMin;
            private Color _colorMax;
            private Gradient _gradientMin;
            private Gradient _gradientMax;

            public MinMaxGradient(Color color) : this(color, color) { }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);

            public MinMaxGradient(Color min, Color max)
            {
                _colorMin = min;
                _colorMax = max;
                _gradientMin = null;
                _gradientMax = null;
            }

            public MinMaxGradient(Gradient gradient) : this(gradient, gradient) { }

            public MinMaxGradient(Gradient min, Gradient max)
            {
                _colorMin = Color.white;
                _colorMax = Color.white;
                _gradientMin = min;
                _gradientMax = max;
            }

            public Color color { get { return _colorMax; } }
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }
}
