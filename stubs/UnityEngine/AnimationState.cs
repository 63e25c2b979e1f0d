// Stand-in for Unity's AnimationState (UnityEngine): the playing settings of one clip of an
// Animation: its speed, time and how it repeats.
namespace UnityEngine
{
    public sealed partial class AnimationState
    {
        private readonly AnimationClip m_Clip;
        private float m_Time;
        private float m_StartedAt;

        internal AnimationState(AnimationClip clip)
        {
            m_Clip = clip;
            speed = 1f;
            wrapMode = clip.wrapMode;
        }

        public AnimationClip clip
        {
            get { return m_Clip; }
        }

        public string name
        {
            get { return m_Clip.name; }
        }

        public float speed { get; set; }

        public WrapMode wrapMode { get; set; }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get { return m_Time + (Time.time - m_StartedAt) * speed; }
            set
            {
                m_Time = value;
                m_StartedAt = Time.time;
            }
        }

        internal void Start()
        {
            m_StartedAt = Time.time;
        }

        internal bool IsRunning
        {
            get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.ClampForever || time <= m_Clip.length; }
        }
    }
}
