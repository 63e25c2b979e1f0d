// Stand-in for HonorFore's CameraShake (HonorFore.Graphics): shakes its camera; nothing is drawn.
using UnityEngine;

namespace HonorFore.Graphics
{
    public partial class CameraShake : MonoBehaviour
    {
    }
}
