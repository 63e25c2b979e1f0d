// Stand-in for HonorFore's Billboard (HonorFore.Graphics): keeps its object facing the camera.
using UnityEngine;

namespace HonorFore.Graphics
{
    public partial class Billboard : MonoBehaviour
    {
    }
}
