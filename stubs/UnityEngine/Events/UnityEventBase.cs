// Stand-in for Unity's UnityEventBase (UnityEngine.Events): the listener list of a UnityEvent;
// Invoke calls the listeners in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract partial class UnityEventBase
    {
        private readonly List<Delegate> m_Listeners = new List<Delegate>();

        internal void AddDelegate(Delegate listener)
        {
            if (listener != null)
            {
                m_Listeners.Add(listener);
            }
        }

        internal void RemoveDelegate(Delegate listener)
        {
            m_Listeners.RemoveAll(d => d.Equals(listener));
        }

        /// <summary>A copy of the listeners (one may add or remove listeners while being called).</summary>
        internal Delegate[] Listeners
        {
            get { return m_Listeners.ToArray(); }
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }
    }
}
