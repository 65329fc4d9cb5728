// Stand-in for UnityEngine.Random: a seedable xorshift128 generator with Unity's range rules.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private struct State
        {
            internal uint s0, s1, s2, s3;
        }

        private static State _state = Seeded(Environment.TickCount);

        public static void InitState(int seed) { _state = Seeded(seed); }

        private static State Seeded(int seed)
        {
            var s = new State { s0 = (uint)seed };
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            return s;
        }

        private static uint Next()
        {
            uint t = _state.s0 ^ (_state.s0 << 11);
            _state.s0 = _state.s1;
            _state.s1 = _state.s2;
            _state.s2 = _state.s3;
            _state.s3 = _state.s3 ^ (_state.s3 >> 19) ^ t ^ (t >> 8);
            return _state.s3;
        }

        // 0 to 1, both inclusive.
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

        // max exclusive; min when both are equal; when max < min the range is (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return (int)(minInclusive + Next() % (uint)((long)maxExclusive - minInclusive));
            return (int)(minInclusive - Next() % (uint)((long)minInclusive - maxExclusive));
        }
    }
}
