// Stand-in for Unity's HorizontalOrVerticalLayoutGroup (UnityEngine.UI): a layout of children in a
// row or a column.
namespace UnityEngine.UI
{
    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }
}
