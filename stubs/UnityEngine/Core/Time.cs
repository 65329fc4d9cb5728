// Stand-in for UnityEngine.Time: follows the frames EngineLoop runs.
namespace UnityEngine
{
    public class Time
    {
        private static float _timeScale = 1f;
        internal static float _fixedAccumulator;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // Any dt is used whole, unlike Unity, which caps deltaTime at Time.maximumDeltaTime.
            deltaTime = dt * _timeScale;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            time += deltaTime;
        }

        internal static void ResetTime()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            _fixedAccumulator = 0f;
            frameCount = 0;
            _timeScale = 1f;
        }
    }
}
