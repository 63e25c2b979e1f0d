// Stand-in for Unity's Dropdown (UnityEngine.UI): a list of options to choose from; a choice calls
// onValueChanged with its index.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class Dropdown : Selectable
    {
        [Serializable]
        public partial class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<string> m_Options = new List<string>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public void AddOptions(List<string> options)
        {
            m_Options.AddRange(options);
        }
    }
}
