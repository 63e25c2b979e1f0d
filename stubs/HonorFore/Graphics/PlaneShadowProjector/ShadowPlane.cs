// Stand-in for HonorFore's ShadowPlane (HonorFore.Graphics.PlaneShadowProjector): a flat shadow under a model; nothing is drawn.
using UnityEngine;

namespace HonorFore.Graphics.PlaneShadowProjector
{
    public partial class ShadowPlane : MonoBehaviour
    {
    }
}
