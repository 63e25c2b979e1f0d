// Stand-in for Unity's Physics (UnityEngine): nothing is simulated, so a ray hits only the
// collider that the host aims a tap at (EngineLoop.AimAt), once.
namespace UnityEngine
{
    public static partial class Physics
    {
        internal static Collider s_Aimed;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Hit(out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Hit(out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Hit(out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Hit(out hitInfo);
        }

        private static bool Hit(out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            if (s_Aimed == null)
            {
                return false;
            }
            hitInfo.collider = s_Aimed;
            hitInfo.point = s_Aimed.transform.position;
            s_Aimed = null;
            return true;
        }
    }
}
