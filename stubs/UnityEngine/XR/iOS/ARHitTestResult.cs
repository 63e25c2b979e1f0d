// Stand-in for the iOS AR plug-in's ARHitTestResult (UnityEngine.XR.iOS): what an AR hit test found.
namespace UnityEngine.XR.iOS
{
    public partial struct ARHitTestResult
    {
        /// <summary>Where the hit is, as a transformation matrix.</summary>
        public Matrix4x4 worldTransform;
    }
}
