// Stand-in for Unity's HorizontalLayoutGroup (UnityEngine.UI): children in a row.
namespace UnityEngine.UI
{
    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
