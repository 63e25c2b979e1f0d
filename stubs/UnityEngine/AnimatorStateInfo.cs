// Stand-in for Unity's AnimatorStateInfo (UnityEngine): the state an Animator layer is in.
namespace UnityEngine
{
    public partial struct AnimatorStateInfo
    {
        private readonly int m_Name;
        private readonly float m_NormalizedTime;

        internal AnimatorStateInfo(int nameHash, float normalizedTime)
        {
            m_Name = nameHash;
            m_NormalizedTime = normalizedTime;
        }

        /// <summary>Time in the state: the whole part counts loops, the fraction is progress.</summary>
        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == m_Name;
        }
    }
}
