// Replacement of the HonorCore seeded random generator (outside framework).
using System;

namespace HonorCore.Mathlib
{
    /// <summary>
    /// A repeatable pseudo-random generator. The seed is its whole state: every draw advances it,
    /// so getSeed() tells where the sequence stands, and the same seed always gives the same
    /// sequence. The state steps as a 32-bit linear congruential generator and each output is
    /// the state passed through a bit mixer, so low bits are as random as high ones.
    /// </summary>
    public partial class RandomBase
    {
        private uint _seed;

        public RandomBase()
        {
        }


        public void setSeed(int seed)
        {
            _seed = unchecked((uint)seed);
        }

        /// <summary>The current state (changes with every draw).</summary>
        public int getSeed()
        {
            return unchecked((int)_seed);
        }

        /// <summary>The next value in [0, 2^31).</summary>
        public int randomInt()
        {
            unchecked
            {
                _seed = _seed * 1664525u + 1013904223u;
                uint z = _seed;
                z = (z ^ (z >> 16)) * 0x85EBCA6Bu;
                z = (z ^ (z >> 13)) * 0xC2B2AE35u;
                z ^= z >> 16;
                return (int)(z >> 1);
            }
        }

        /// <summary>The next value in [0, 1).</summary>
        public double randomDouble()
        {
            return randomInt() / 2147483648.0;
        }

        /// <summary>The next whole value in [min, max] (both ends included).</summary>
        public int randomValue(int min, int max)
        {
            if (max < min)
            {
                int t = min;
                min = max;
                max = t;
            }
            long range = (long)max - min + 1;
            return (int)(min + (long)(randomDouble() * range));
        }

        /// <summary>The next value in [min, max).</summary>
        public float randomValue(float min, float max)
        {
            return (float)(min + (max - min) * randomDouble());
        }
    }
}
