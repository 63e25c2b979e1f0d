// Stand-in for HonorFore's SplineAnimation (HonorFore.Splines): moves its object along a spline.
using UnityEngine;

namespace HonorFore.Splines
{
    public partial class SplineAnimation : MonoBehaviour
    {
    }
}
