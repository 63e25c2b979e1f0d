// Stand-in for Unity's Outline (UnityEngine.UI): an outline effect on a graphic; nothing is drawn.
namespace UnityEngine.UI
{
    public partial class Outline : Shadow
    {
    }
}
