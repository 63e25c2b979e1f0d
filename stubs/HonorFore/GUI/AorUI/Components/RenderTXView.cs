// Stand-in for HonorFore's RenderTXView (HonorFore.GUI.AorUI.Components): shows on its RawImage the
// render texture its camera draws into; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class RenderTXView : MonoBehaviour
    {
        public Camera RenderCamera;

        public RenderTexture RenderTexture { get; private set; }

        /// <summary>Makes the render texture and shows it on the image (the camera draws nothing here).</summary>
        public void InitRender(Vector2 size, int antiAliasing, int depth, TextureWrapMode wrapMode, FilterMode filter, int anisoLevel)
        {
            RenderTexture = new RenderTexture((int)size.x, (int)size.y, depth, RenderTextureFormat.ARGB32);
            RawImage image = GetComponent<RawImage>();
            if (image != null)
            {
                image.texture = RenderTexture;
            }
        }
    }
}
