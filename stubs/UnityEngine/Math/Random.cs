// Part of the stand-in for Unity's engine: Random, on a seeded generator so that runs repeat exactly.
namespace UnityEngine
{
    public static class Random
    {
        const int DefaultSeed = 0;

        static int sSeed = DefaultSeed;
        static System.Random sGenerator = new System.Random(DefaultSeed);

        // Setting the seed restarts the sequence; every run starts from the same fixed seed.
        public static int seed
        {
            get => sSeed;
            set { sSeed = value; sGenerator = new System.Random(value); }
        }

        // Back to the fixed seed, as a new process starts (Engine.Reset).
        internal static void Reset() => seed = DefaultSeed;

        // Unity: min inclusive, max exclusive; min when they are equal; (max, min] when max < min.
        public static int Range(int min, int max)
        {
            if (min < max) return min + (int)NextLong((long)max - min);
            if (min > max) return min - (int)NextLong((long)min - max);
            return min;
        }

        // Unity: both ends inclusive (23-bit fraction over 2^23 - 1, blended as Unity does).
        public static float Range(float min, float max)
        {
            float t = sGenerator.Next(0x800000) / 8388607f;
            return min * t + (1f - t) * max;
        }

        static long NextLong(long range) => sGenerator.NextInt64(range);
    }
}
