// Stand-in for Unity's FontStyle (UnityEngine): plain, bold and/or italic text.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }
}
