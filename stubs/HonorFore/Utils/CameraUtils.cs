// Stand-in for HonorFore's CameraUtils (HonorFore.Utils): what a camera sees on a plane.
using UnityEngine;

namespace HonorFore.Utils
{
    public partial class CameraUtils
    {
    }
}
