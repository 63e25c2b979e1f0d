// Stand-in for Unity's FontStyle (UnityEngine): plain, bold and/or italic text.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0
    }
}
