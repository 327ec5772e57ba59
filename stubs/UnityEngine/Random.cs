// Stand-in for the Unity engine (UnityEngine): Random, a seedable xorshift128 generator with Unity's rules:
// Range(int, int) leaves out max, Range(float, float) takes in both ends, value is in [0, 1];
// state can be read and put back; InitState (and the old seed) seed it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] internal uint s0;
            [SerializeField] internal uint s1;
            [SerializeField] internal uint s2;
            [SerializeField] internal uint s3;
        }

        static State s_State;
        static int s_Seed;

        static Random()
        {
            InitState((int)(DateTime.UtcNow.Ticks & 0x7FFFFFFF));
        }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            uint s = (uint)seed;
            s_State.s0 = s;
            s_State.s1 = s_State.s0 * 1812433253u + 1u;
            s_State.s2 = s_State.s1 * 1812433253u + 1u;
            s_State.s3 = s_State.s2 * 1812433253u + 1u;
        }

        [Obsolete("Use Random.InitState")]
        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        public static State state
        {
            get { return s_State; }
            set { s_State = value; }
        }

        static uint Next()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        // in [0, 1], both ends included
        public static float value
        {
            get { return (Next() & 0x7FFFFFu) / 8388607f; }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (minInclusive < maxExclusive)
            {
                long span = (long)maxExclusive - minInclusive;
                return (int)(minInclusive + (long)(Next() % (ulong)span));
            }
            // Unity allows max below min: the result is then in (max, min]
            long back = (long)minInclusive - maxExclusive;
            return (int)(minInclusive - (long)(Next() % (ulong)back));
        }
    }
}
