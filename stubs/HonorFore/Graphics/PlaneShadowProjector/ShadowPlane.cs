// Stand-in for HonorFore's ShadowPlane (HonorFore.Graphics.PlaneShadowProjector): a flat shadow under
// a model, of a size; nothing is drawn.
using UnityEngine;

namespace HonorFore.Graphics.PlaneShadowProjector
{
    public partial class ShadowPlane : MonoBehaviour
    {
        public float Scale { get; private set; } = 1f;

        public void SetScale(float scale)
        {
            Scale = scale;
        }
    }
}
