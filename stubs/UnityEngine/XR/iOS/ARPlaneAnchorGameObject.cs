// Stand-in for the iOS AR plug-in's ARPlaneAnchorGameObject (UnityEngine.XR.iOS): a detected AR
// plane and the object showing it.
namespace UnityEngine.XR.iOS
{
    public partial class ARPlaneAnchorGameObject
    {
        public GameObject gameObject;
    }
}
