// Stand-in for Unity's TextureWrapMode (UnityEngine): how a texture repeats.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }
}
