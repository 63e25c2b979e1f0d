// Stand-in for Unity's FilterMode (UnityEngine): how a texture is filtered.
namespace UnityEngine
{
    public enum FilterMode
    {
        Bilinear = 1
    }
}
