// Replacement of the HonorCore 2D bounding box (outside framework).
using System;

namespace HonorCore.Mathlib
{
    /// <summary>
    /// An axis-aligned box grown point by point (a value type). Reset empties it (min at +inf,
    /// max at -inf) so the first AddPoint sets both corners.
    /// </summary>
    [Serializable]
    public partial struct AABB2d
    {
        public Vector2d min;
        public Vector2d max;

        /// <summary>Empties the box and returns it.</summary>
        public AABB2d Reset()
        {
            min = new Vector2d(double.PositiveInfinity, double.PositiveInfinity);
            max = new Vector2d(double.NegativeInfinity, double.NegativeInfinity);
            return this;
        }

        /// <summary>Grows the box to hold the point.</summary>
        public void AddPoint(Vector2d p)
        {
            if (p.x < min.x) min.x = p.x;
            if (p.y < min.y) min.y = p.y;
            if (p.x > max.x) max.x = p.x;
            if (p.y > max.y) max.y = p.y;
        }

        public Vector2d Center
        {
            get { return new Vector2d((min.x + max.x) * 0.5, (min.y + max.y) * 0.5); }
        }
    }
}
