// Stand-in for Unity's Random (UnityEngine math): Unity's generator kind (xorshift128, seeded as Unity seeds it), so
// the game's fixed seeds (PuzzleGenerate.listGoodSeeds) give the sizes they were picked for; int Range excludes its
// top, float Range includes it.
namespace UnityEngine
{
    public static class Random
    {
        // Unity seeds from the clock at start-up; the stand-in starts from a fixed seed so runs repeat.
        private static int s_Seed;
        private static uint s_X, s_Y, s_Z, s_W;
        static Random() { seed = 0; }

        public static int seed
        {
            get => s_Seed;
            set { s_Seed = value; s_X = (uint)value; s_Y = s_X * 1812433253u + 1; s_Z = s_Y * 1812433253u + 1; s_W = s_Z * 1812433253u + 1; }
        }
        public static void InitState(int seed) { Random.seed = seed; }

        static uint Next()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y; s_Y = s_Z; s_Z = s_W;
            return s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
        }

        // 0..1, both ends included (23-bit steps).
        public static float value => (Next() & 0x7FFFFF) / 8388607f;

        public static float Range(float min, float max) => min + (max - min) * value;

        // [min, max) when min < max; min when equal; (max, min] when min > max, as Unity.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + Next() % (uint)((long)max - min));
            return (int)(min - Next() % (uint)((long)min - max));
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
