// Stand-in for Unity's HorizontalOrVerticalLayoutGroup (UnityEngine.UI): a layout of children in a
// row or a column, with spacing.
namespace UnityEngine.UI
{
    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }
}
