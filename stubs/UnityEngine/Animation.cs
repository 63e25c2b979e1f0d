// Stand-in for Unity's Animation (UnityEngine): plays its clips (legacy animation). Nothing moves:
// a clip plays from Play until its length has passed (at the state's speed) unless it loops.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Clip;
        private readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        private AnimationState m_Playing;

        /// <summary>The state of the named clip, or null when the animation has no such clip.</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return name != null && m_States.TryGetValue(name, out state) ? state : null;
            }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state == null ? null : state.clip;
        }

        public bool isPlaying
        {
            get { return m_Playing != null && m_Playing.IsRunning; }
        }

        public bool Play()
        {
            return m_Clip != null && Play(m_Clip.name);
        }

        /// <summary>Plays the named clip from its state's time; false when there is no such clip.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            state.Start();
            m_Playing = state;
            return true;
        }

        public void Stop()
        {
            m_Playing = null;
        }
    }
}
