// Stand-in for Unity's InputField (UnityEngine.UI): an editable text; setting text (cut to
// characterLimit) shows it in textComponent and calls onValueChanged, and EndEdit calls
// onEndEdit; nothing is typed here.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public partial class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public partial class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private OnValidateInput m_OnValidateInput;
        private Text m_TextComponent;

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_CharacterLimit > 0 && newText.Length > m_CharacterLimit)
                {
                    newText = newText.Substring(0, m_CharacterLimit);
                }
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                if (textComponent != null)
                {
                    textComponent.text = m_Text;
                }
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>The Text that shows the input (unset: the child "Text", as Unity's default input field has).</summary>
        public Text textComponent
        {
            get
            {
                if (m_TextComponent == null)
                {
                    Transform child = transform.Find("Text");
                    m_TextComponent = child == null ? null : child.GetComponent<Text>();
                }
                return m_TextComponent;
            }
            set { m_TextComponent = value; }
        }

        /// <summary>The most characters the text may hold (0: no limit).</summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                text = m_Text;
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        [Obsolete("onValueChange has been renamed to onValueChanged")]
        public OnChangeEvent onValueChange
        {
            get { return onValueChanged; }
            set { onValueChanged = value; }
        }

        /// <summary>Called for each character typed; returns the character to insert (0: none).</summary>
        public OnValidateInput onValidateInput
        {
            get { return m_OnValidateInput; }
            set { m_OnValidateInput = value; }
        }
    }
}
