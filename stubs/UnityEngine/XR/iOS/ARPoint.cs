// Stand-in for the iOS AR plug-in's ARPoint (UnityEngine.XR.iOS): a viewport point for hit tests.
namespace UnityEngine.XR.iOS
{
    public partial struct ARPoint
    {
        public double x;
        public double y;
    }
}
