// Stand-in for Unity's AnimationCurve (UnityEngine): a curve of keyframes.
namespace UnityEngine
{
    public partial class AnimationCurve
    {
    }
}
