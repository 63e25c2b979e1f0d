// Stand-in for HonorFore's ModelShadowProjector (HonorFore.Graphics.FastShadowProjector): a model's
// projected shadow; nothing is drawn.
using UnityEngine;

namespace HonorFore.Graphics.FastShadowProjector
{
    public partial class ModelShadowProjector : MonoBehaviour
    {
        /// <summary>The shadow shows even when the model is out of the shadow camera's view.</summary>
        public bool AlwaysShow { get; private set; }

        public void SetAlwaysShow(bool alwaysShow)
        {
            AlwaysShow = alwaysShow;
        }
    }
}
