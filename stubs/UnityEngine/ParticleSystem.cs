// Stand-in for Unity's ParticleSystem (UnityEngine): a particle effect; keeps its settings and
// whether it plays; nothing is drawn.
namespace UnityEngine
{
    public sealed partial class ParticleSystem : Component
    {
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private float m_StartSize = 1f;
        [SerializeField] private Color m_StartColor = Color.white;
        private bool m_Playing;

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public float startSize
        {
            get { return m_StartSize; }
            set { m_StartSize = value; }
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
