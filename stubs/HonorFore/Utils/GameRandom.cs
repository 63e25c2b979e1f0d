// Stand-in for HonorFore's GameRandom (HonorFore.Utils): a seeded random number source (the same seed
// gives the same numbers).
namespace HonorFore.Utils
{
    public partial class GameRandom
    {
        private System.Random _random = new System.Random(0);

        public void setSeed(int seed)
        {
            _random = new System.Random(seed);
        }

        /// <summary>A number from min up to (not including) max.</summary>
        public float randomValue(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }
    }
}
