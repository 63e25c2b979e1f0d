// Stand-in for the iOS AR plug-in's UnityARSessionNativeInterface (UnityEngine.XR.iOS): the AR
// session; there is no AR here, so hit tests find nothing.
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
    public partial class UnityARSessionNativeInterface
    {
        private static UnityARSessionNativeInterface s_Interface;

        public static UnityARSessionNativeInterface GetARSessionNativeInterface()
        {
            return s_Interface ?? (s_Interface = new UnityARSessionNativeInterface());
        }

        public List<ARHitTestResult> HitTest(ARPoint point, ARHitTestResultType types)
        {
            return new List<ARHitTestResult>();
        }
    }
}
