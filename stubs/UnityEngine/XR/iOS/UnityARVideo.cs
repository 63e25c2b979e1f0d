// Stand-in for the iOS AR plug-in's UnityARVideo (UnityEngine.XR.iOS): shows the AR camera image
// behind a camera; nothing is shown.
namespace UnityEngine.XR.iOS
{
    public partial class UnityARVideo : MonoBehaviour
    {
    }
}
