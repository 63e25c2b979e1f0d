// Stand-in for HonorFore's Spline (HonorFore.Splines): a path through control points (in its object's
// space); walked straight from point to point.
using UnityEngine;

namespace HonorFore.Splines
{
    public partial class Spline : MonoBehaviour
    {
        public Vector3[] points = new Vector3[0];

        /// <summary>The world point at t (0 start, 1 end) of the path.</summary>
        public Vector3 GetPoint(float t)
        {
            if (points.Length == 0)
            {
                return transform.position;
            }
            float position = Mathf.Clamp01(t) * (points.Length - 1);
            int index = Mathf.Min((int)position, points.Length - 1);
            Vector3 local = index + 1 < points.Length ? Vector3.Lerp(points[index], points[index + 1], position - index) : points[index];
            return transform.TransformPoint(local);
        }
    }
}
