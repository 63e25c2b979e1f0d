// Replacement of the HonorCore sphere (outside framework).
using System;

namespace HonorCore.Mathlib
{
    /// <summary>
    /// A sphere by centre and radius (a value type). Adding a vector moves the centre.
    /// </summary>
    [Serializable]
    public partial struct Sphere3d
    {
        public Vector3d center;
        public double radius;

        public static Sphere3d operator +(Sphere3d s, Vector3d offset)
        {
            Sphere3d result = s;
            result.center = s.center + offset;
            return result;
        }
    }
}
