// Stand-in for Unity's RenderTextureFormat (UnityEngine): pixel formats of render textures.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        ARGBHalf = 2
    }
}
