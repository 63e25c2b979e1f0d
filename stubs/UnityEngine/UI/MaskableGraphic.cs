// Stand-in for Unity's MaskableGraphic (UnityEngine.UI): a graphic that a Mask can clip.
namespace UnityEngine.UI
{
    public abstract partial class MaskableGraphic : Graphic
    {
    }
}
