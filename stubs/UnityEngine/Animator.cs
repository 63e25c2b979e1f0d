// Stand-in for Unity's Animator (UnityEngine): plays the states of its controller. Nothing moves:
// it keeps the state played on each layer and when, and takes each state to have a one-second
// clip of the state's name, so the state's normalised time runs from 0 to 1 in a second (scaled by
// speed). An animator of a placeholder object has every state its callers ask for.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        private sealed partial class LayerState
        {
            internal string Name;
            internal float StartTime;
            internal float StartNormalizedTime;
        }

        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;
        private readonly Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();
        private readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        private bool HasStates
        {
            get { return m_Controller != null || (m_GameObject != null && m_GameObject.m_Placeholder); }
        }

        /// <summary>The hash Unity gives a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (int)~crc;
        }

        public bool HasState(int layerIndex, int stateID)
        {
            return HasStates;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, 0f);
        }

        /// <summary>Starts the state on the layer (-1: layer 0) at a normalised time.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!HasStates)
            {
                return;
            }
            m_Layers[layer < 0 ? 0 : layer] = new LayerState { Name = stateName, StartTime = Time.time, StartNormalizedTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime };
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            Play(stateName, -1, 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState state;
            if (!m_Layers.TryGetValue(layerIndex, out state))
            {
                return new AnimatorStateInfo(StringToHash(string.Empty), 0f, 1f);
            }
            float length = m_Speed == 0f ? float.PositiveInfinity : 1f / System.Math.Abs(m_Speed);
            return new AnimatorStateInfo(StringToHash(state.Name), state.StartNormalizedTime + (Time.time - state.StartTime) * m_Speed, length);
        }

        /// <summary>The clip of the layer's state (none without a controller).</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (!HasStates)
            {
                return new AnimatorClipInfo[0];
            }
            LayerState state;
            string name = m_Layers.TryGetValue(layerIndex, out state) ? state.Name : string.Empty;
            AnimationClip clip;
            if (!m_Clips.TryGetValue(name, out clip))
            {
                clip = new AnimationClip { name = name, length = 1f };
                m_Clips[name] = clip;
            }
            return new[] { new AnimatorClipInfo(clip) };
        }

        public void SetBool(string name, bool value)
        {
            m_Parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            m_Parameters[name] = true;
        }
    }
}
