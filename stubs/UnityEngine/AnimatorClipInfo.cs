// Stand-in for Unity's AnimatorClipInfo (UnityEngine): a clip an Animator layer plays.
namespace UnityEngine
{
    public partial struct AnimatorClipInfo
    {
        private readonly AnimationClip m_Clip;

        internal AnimatorClipInfo(AnimationClip clip)
        {
            m_Clip = clip;
        }

        public AnimationClip clip
        {
            get { return m_Clip; }
        }
    }
}
