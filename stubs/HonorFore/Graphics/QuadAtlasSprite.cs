// Stand-in for HonorFore's QuadAtlasSprite (HonorFore): a sprite cut from an atlas (its material, and
// the atlas's text describing where each sprite lies) drawn on a quad; nothing is drawn.
using UnityEngine;

namespace HonorFore
{
    public partial class QuadAtlasSprite : MonoBehaviour
    {
        public Material material;

        /// <summary>The atlas's description of its sprites.</summary>
        public TextAsset jsonData;

        public string spriteName;

        public float pixelsPerUnit = 100f;

        public int sortingOrder;

        public void Init(float pixelsPerUnit, int sortingOrder)
        {
            this.pixelsPerUnit = pixelsPerUnit;
            this.sortingOrder = sortingOrder;
        }
    }
}
