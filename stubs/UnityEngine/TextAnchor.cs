// Stand-in for Unity's TextAnchor (UnityEngine): where text (or children of a layout) are placed.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperCenter = 1,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6
    }
}
