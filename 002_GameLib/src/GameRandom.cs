namespace GameLib
{
    /// <summary>
    /// A seeded random source: the same seed gives the same values again (the map uses it so a
    /// tile looks the same every time it is drawn).
    /// </summary>
    public class GameRandom
    {
        private System.Random m_random = new System.Random(0);

        public void setSeed(int seed)
        {
            m_random = new System.Random(seed);
        }

        /// <summary>
        /// A value from min (inclusive) to max (exclusive).
        /// </summary>
        public float randomValue(float min, float max)
        {
            return min + (float)m_random.NextDouble() * (max - min);
        }
    }
}
