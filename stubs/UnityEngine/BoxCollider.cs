// Stand-in for Unity's BoxCollider (UnityEngine): a box-shaped physics shape; keeps its size.
namespace UnityEngine
{
    public sealed partial class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }
    }
}
