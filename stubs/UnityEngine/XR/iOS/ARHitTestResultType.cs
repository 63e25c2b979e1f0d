// Stand-in for the iOS AR plug-in's ARHitTestResultType (UnityEngine.XR.iOS): kinds of hit test result.
namespace UnityEngine.XR.iOS
{
    public enum ARHitTestResultType : long
    {
        ARHitTestResultTypeFeaturePoint = 1,
        ARHitTestResultTypeEstimatedHorizontalPlane = 2,
        ARHitTestResultTypeExistingPlaneUsingExtent = 16
    }
}
