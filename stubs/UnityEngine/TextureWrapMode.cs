// Stand-in for Unity's TextureWrapMode (UnityEngine): how a texture repeats.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Clamp = 1
    }
}
