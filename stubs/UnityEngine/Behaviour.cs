// Stand-in for Unity's Behaviour (UnityEngine): a component that can be enabled and disabled.
using System;

namespace UnityEngine
{
    public partial class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        /// <summary>Awake has run (the object has been active in the scene).</summary>
        [NonSerialized] internal bool m_Awoken;
        /// <summary>OnEnable has run and OnDisable has not run since.</summary>
        [NonSerialized] internal bool m_EnabledCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                SceneObjects.RefreshEnabled(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
