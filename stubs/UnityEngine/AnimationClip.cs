// Stand-in for Unity's AnimationClip (UnityEngine): an animation clip asset: a length and how it
// repeats.
namespace UnityEngine
{
    public sealed partial class AnimationClip : Object
    {
        public float length { get; internal set; }

        public WrapMode wrapMode { get; set; }
    }
}
