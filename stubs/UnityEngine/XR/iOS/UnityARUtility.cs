// Stand-in for the iOS AR plug-in's UnityARUtility (UnityEngine.XR.iOS): keeps the prefab that
// shows detected planes.
namespace UnityEngine.XR.iOS
{
    public partial class UnityARUtility
    {
        private static GameObject s_PlanePrefab;

        public static void InitializePlanePrefab(GameObject go)
        {
            s_PlanePrefab = go;
        }
    }
}
