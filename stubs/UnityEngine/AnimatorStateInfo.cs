// Stand-in for Unity's AnimatorStateInfo (UnityEngine): the state an Animator layer is in.
namespace UnityEngine
{
    public partial struct AnimatorStateInfo
    {
        private readonly int m_Name;
        private readonly float m_NormalizedTime;
        private readonly float m_Length;

        internal AnimatorStateInfo(int nameHash, float normalizedTime, float length)
        {
            m_Name = nameHash;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
        }

        /// <summary>Seconds one pass of the state takes.</summary>
        public float length
        {
            get { return m_Length; }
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
