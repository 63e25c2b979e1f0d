// Replacement of the HonorCore maths helpers (outside framework).
using System;

namespace HonorCore.Mathlib
{
    public static partial class MathEx
    {
        public static double Abs(double value)
        {
            return Math.Abs(value);
        }

        /// <summary>The value kept within [min, max].</summary>
        public static double Clamp(double value, double min, double max)
        {
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        /// <summary>The value at t (clamped to [0, 1]) along the way from a to b.</summary>
        public static float Lerp(float a, float b, float t)
        {
            if (t < 0f)
            {
                t = 0f;
            }
            else if (t > 1f)
            {
                t = 1f;
            }
            return a + (b - a) * t;
        }

        /// <summary>The vector turned a quarter turn counter-clockwise: (-y, x).</summary>
        public static Vector2d Tangent(Vector2d v)
        {
            return new Vector2d(-v.y, v.x);
        }

        /// <summary>The vector turned a quarter turn clockwise: (y, -x).</summary>
        public static Vector2d TangentInverse(Vector2d v)
        {
            return new Vector2d(v.y, -v.x);
        }
    }
}
