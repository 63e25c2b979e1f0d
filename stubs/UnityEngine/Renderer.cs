// Stand-in for Unity's Renderer (UnityEngine): a component that draws with materials; it keeps
// them (its own copy of the material, as Unity makes one on first use) and its sorting order.
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials;
        [SerializeField] private int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>The first material (a blank one is made when the renderer has none).</summary>
        public Material material
        {
            get { return materials[0]; }
            set { m_Materials = new[] { value }; }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0)
                {
                    m_Materials = new[] { new Material { name = name + " (Instance)" } };
                }
                return m_Materials;
            }
            set { m_Materials = value; }
        }
    }
}
