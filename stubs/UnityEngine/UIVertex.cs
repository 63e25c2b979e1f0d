// Stand-in for Unity's UIVertex (UnityEngine): a vertex of a UI mesh.
namespace UnityEngine
{
    public partial struct UIVertex
    {
        public Vector3 position;
    }
}
