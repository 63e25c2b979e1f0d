// Stand-in for Unity's TextureFormat (UnityEngine): pixel formats of textures.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBAHalf = 17
    }
}
