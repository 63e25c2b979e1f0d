// Stand-in for Unity's VerticalLayoutGroup (UnityEngine.UI): children in a column.
namespace UnityEngine.UI
{
    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
