// Stand-in for Unity's Font (UnityEngine): a font asset; nothing is drawn.
namespace UnityEngine
{
    public sealed partial class Font : Object
    {
    }
}
