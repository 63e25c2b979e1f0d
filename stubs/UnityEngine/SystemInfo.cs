// Stand-in for Unity's SystemInfo (UnityEngine): the device supports every texture format (nothing
// is drawn anyway).
namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
        {
            return true;
        }

        public static bool SupportsTextureFormat(TextureFormat format)
        {
            return true;
        }
    }
}
