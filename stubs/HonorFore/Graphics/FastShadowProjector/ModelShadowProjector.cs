// Stand-in for HonorFore's ModelShadowProjector (HonorFore.Graphics.FastShadowProjector): a model's projected shadow; nothing is drawn.
using UnityEngine;

namespace HonorFore.Graphics.FastShadowProjector
{
    public partial class ModelShadowProjector : MonoBehaviour
    {
    }
}
