// Stand-in for Unity's VertexHelper (UnityEngine.UI): the vertices of a UI mesh being built (none
// are built here, as nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public partial class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();

        public int currentVertCount
        {
            get { return m_Vertices.Count; }
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = m_Vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_Vertices[i] = vertex;
        }
    }
}
