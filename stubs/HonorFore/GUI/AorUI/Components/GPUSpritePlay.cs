// Stand-in for HonorFore's GPUSpritePlay (HonorFore.GUI.AorUI.Components): plays a sprite sheet (row:
// direction, column: action) in its mesh's material; nothing is drawn.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class GPUSpritePlay : MonoBehaviour
    {
        public Material mMeshMaterial;

        public int SortingOrder;

        public float Alpha = 1f;

        /// <summary>Frames a second.</summary>
        public float PlaySpeed;

        /// <summary>Frame the horizontal walk starts from.</summary>
        public int BaseHorizontal;

        public int PlayColumn;

        public int PlayRow;

        public void Init(Material material, int sortingOrder)
        {
            mMeshMaterial = material;
            SortingOrder = sortingOrder;
        }
    }
}
