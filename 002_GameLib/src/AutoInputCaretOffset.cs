/*
 * Moves an input field's caret object by a fixed offset once that object exists. In play mode
 * only, OnStart uses this object's transform when no field is assigned, builds the child name
 * "<field name> Input Caret", and starts a coroutine that looks for that direct child every half
 * second.
 */
using UnityEngine;
using System.Collections;
using HonorFore.App;

namespace GameLib
{
    public class AutoInputCaretOffset : MonoSwitch
    {
        [SerializeField]
        public Transform m_InputField;
        public Vector2 offset;

        Transform m_kOffset;
        string m_strCaretName;

        protected override void OnStart()
        {
            base.OnStart();
            if (!Application.isPlaying)
            {
                return;
            }
            if (m_InputField == null)
            {
                m_InputField = transform;
            }
            m_kOffset = null;
            m_strCaretName = string.Format("{0} Input Caret",m_InputField.name);
            StartCoroutine(Offset());
        }

        private IEnumerator Offset()
        {
            do
            {
                m_kOffset = m_InputField.transform.Find(m_strCaretName);
                if (m_kOffset != null)
                {
                    var rect = m_kOffset.GetComponent<RectTransform>();
                    // Applied once, on the first hit. For example, a caret at (10, 4) with offset
                    // (2, -1) ends at (12, 3).
                    rect.localPosition = new Vector2(rect.localPosition.x + offset.x, rect.localPosition.y + offset.y);  
                }
                else
                {
                    yield return new WaitForSeconds(0.5f);
                }
            } while (m_kOffset == null);
            yield return null;
        }
    }
}
