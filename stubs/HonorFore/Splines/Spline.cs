// Stand-in for HonorFore's Spline (HonorFore.Splines): a curve through control points.
using UnityEngine;

namespace HonorFore.Splines
{
    public partial class Spline : MonoBehaviour
    {
    }
}
