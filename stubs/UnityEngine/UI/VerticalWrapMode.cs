// Stand-in for Unity's VerticalWrapMode (UnityEngine.UI): whether text is cut at its box's bottom.
namespace UnityEngine.UI
{
    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }
}
