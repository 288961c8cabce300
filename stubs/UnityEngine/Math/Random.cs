// Stand-in for Unity's Random (UnityEngine math): seeded System.Random, the seed mixed first so that nearby seeds
// (the game reseeds from the clock to retry) give unrelated draws; int Range excludes its top, float Range includes it.
namespace UnityEngine
{
    public static class Random
    {
        // Unity seeds from the clock at start-up; the stand-in starts from a fixed seed so runs repeat.
        private static int s_Seed;
        private static System.Random s_Rng = new System.Random(0);

        public static int seed
        {
            get => s_Seed;
            set
            {
                s_Seed = value;
                uint h = (uint)value;
                h ^= h >> 16; h *= 0x7feb352d; h ^= h >> 15; h *= 0x846ca68b; h ^= h >> 16;
                s_Rng = new System.Random((int)(h & 0x7fffffff));
            }
        }
        public static void InitState(int seed) { Random.seed = seed; }

        // 0..1, both ends included (24-bit steps).
        public static float value => s_Rng.Next(0x1000001) / 16777216f;

        public static float Range(float min, float max) => min + (max - min) * value;

        // [min, max) when min < max; min when equal; (max, min] when min > max, as Unity.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + s_Rng.NextInt64((long)max - min));
            return (int)(min - s_Rng.NextInt64((long)min - max));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
