// Replacement of the HonorCore 3D bounding box (outside framework).
using System;

namespace HonorCore.Mathlib
{
    /// <summary>
    /// An axis-aligned box in 3D grown point by point (a value type). Reset empties it so the
    /// first AddPoint sets both corners.
    /// </summary>
    [Serializable]
    public partial struct AABB3d
    {
        public Vector3d min;
        public Vector3d max;

        /// <summary>Empties the box and returns it.</summary>
        public AABB3d Reset()
        {
            min = new Vector3d(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
            max = new Vector3d(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);
            return this;
        }

        /// <summary>Grows the box to hold the point.</summary>
        public void AddPoint(Vector3d p)
        {
            if (p.x < min.x) min.x = p.x;
            if (p.y < min.y) min.y = p.y;
            if (p.z < min.z) min.z = p.z;
            if (p.x > max.x) max.x = p.x;
            if (p.y > max.y) max.y = p.y;
            if (p.z > max.z) max.z = p.z;
        }

        public Vector3d Center
        {
            get { return new Vector3d((min.x + max.x) * 0.5, (min.y + max.y) * 0.5, (min.z + max.z) * 0.5); }
        }
    }
}
