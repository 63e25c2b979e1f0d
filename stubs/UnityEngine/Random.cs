// Stand-in for Unity's Random (UnityEngine): random numbers from one generator, seeded the same
// at each start (and at EngineLoop.Reset) so runs repeat.
namespace UnityEngine
{
    public sealed partial class Random
    {
        private static System.Random s_Generator = new System.Random(0);

        /// <summary>An int from min (included) to max (excluded); min when max is not above it.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_Generator.Next(min, max);
        }

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)s_Generator.NextDouble() * (max - min);
        }

        public static float RandomRange(float min, float max)
        {
            return Range(min, max);
        }

        internal static void Reset()
        {
            s_Generator = new System.Random(0);
        }
    }
}
