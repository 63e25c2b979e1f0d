// Stand-in for Unity's RaycastHit (UnityEngine): what a physics ray hit (nothing, here).
namespace UnityEngine
{
    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Collider collider { get; set; }
    }
}
