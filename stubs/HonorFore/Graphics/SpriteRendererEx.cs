// Stand-in for HonorFore's SpriteRendererEx (HonorFore.Graphics): the object that draws the game's
// batched 2D sprites (made when first asked for); nothing is drawn here.
using UnityEngine;

namespace HonorFore.Graphics
{
    public partial class SpriteRendererEx : MonoBehaviour
    {
        private static SpriteRendererEx s_Instance;

        public static SpriteRendererEx Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GameObject("SpriteRendererEx").AddComponent<SpriteRendererEx>();
                }
                return s_Instance;
            }
        }
    }
}
