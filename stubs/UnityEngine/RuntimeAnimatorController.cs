// Stand-in for Unity's RuntimeAnimatorController (UnityEngine): an Animator controller asset; its
// clips are not known here.
namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips
        {
            get { return new AnimationClip[0]; }
        }
    }
}
