// Stand-in for UnityEngine.Random (Range: int max exclusive, float max inclusive; value in [0,1]).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static readonly object sync = new object();
        static int currentSeed = Environment.TickCount;
        static System.Random rng = new System.Random(currentSeed);

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get { return currentSeed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            lock (sync)
            {
                currentSeed = seed;
                rng = new System.Random(seed);
            }
        }

        // Inclusive of both 0 and 1.
        public static float value
        {
            get
            {
                lock (sync)
                    return rng.Next(0, 0x1000001) / (float)0x1000000;
            }
        }

        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            long span = min < max ? (long)max - min : (long)min - max;
            long r;
            lock (sync)
                r = (long)(rng.NextDouble() * span);
            if (r >= span)
                r = span - 1;
            return min < max ? (int)(min + r) : (int)(min - r);
        }
    }
}
