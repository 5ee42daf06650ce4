// Stand-in for the engine's Random: a global xorshift128 generator, deterministic for a given seed.
namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(0);
        }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // Uniform in [0, 1], both ends included.
        public static float value
        {
            get { return (Next() & 0x7FFFFFu) / 8388607f; }
        }

        // Uniform in [min, max], both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // Uniform in [min, max), or (max, min] when max < min; min when they are equal.
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            long span = (long)max - min;
            long step = (long)(Next() % (ulong)System.Math.Abs(span));
            return (int)(span > 0 ? min + step : min - step);
        }
    }
}
