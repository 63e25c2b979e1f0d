// Stand-in for Unity's LineRenderer (UnityEngine): a line through points; keeps the points,
// nothing is drawn.
namespace UnityEngine
{
    public sealed partial class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }
    }
}
