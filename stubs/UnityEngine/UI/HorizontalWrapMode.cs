// Stand-in for Unity's HorizontalWrapMode (UnityEngine.UI): whether text wraps or runs past its box.
namespace UnityEngine.UI
{
    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }
}
