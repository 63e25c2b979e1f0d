/*
 * Shows one attribute row. Assigning either attribute entity fills the value label. The second
 * form also shows an increase arrow and an added-value label when the entity's AddValue is
 * positive. A click builds a title-plus-value string from whichever entity is set, checking the
 * first one before the second, and hands it to the development window's attribute popup; nothing
 * happens when that window's View is null.
 */
using HonorFore.App;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameLib
{
    class MagicDragonAttributeItem : MonoSwitch
    {
        AorImage m_Icon;
        Transform m_TextRoot;
        AorText m_Title;
        AorText m_Value;
        GameObject m_Arow;
        AorText m_AddValue;

        AorButton m_Btn;

        /// <summary>
        /// These are two separate slots: AttribueInfo drives the plain display and AttrInfo the
        /// display with growth. ClickEvent checks them in that order.
        /// </summary>
        AttributeEntity m_AttribueInfo;
        AttributeEntity m_AttrInfo;
        public AttributeEntity AttribueInfo
        {
            set
            {
                m_AttribueInfo = value;
                RefreshUI();
            }
            get
            {
                return m_AttribueInfo;
            }
        }
        public AttributeEntity AttrInfo
        {
            set
            {
                m_AttrInfo = value;
                RefreshUI2();
            }
            get
            {
                return m_AttrInfo;
            }
        }

        /// <summary>
        /// The lookups assume the prefab has Image, Panel/title, Panel/value, developPanel/arow and
        /// developPanel/addvalue, and the button sits on the icon object. The setters write to
        /// these fields, so they must run after this.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            m_Icon = transform.Find("Image").GetComponent<AorImage>();
            m_TextRoot = transform.Find("Panel");
            m_Title = transform.Find("Panel/title").GetComponent<AorText>();
            m_Value = transform.Find("Panel/value").GetComponent<AorText>();
            m_Arow = transform.Find("developPanel/arow").gameObject;
            m_AddValue = transform.Find("developPanel/addvalue").GetComponent<AorText>();
            m_Btn = m_Icon.GetComponent<AorButton>();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// The title is cleared, the value comes from the entity's description, the arrow is hidden
        /// and no added value is shown.
        /// </summary>
        private void RefreshUI()
        {
            m_Title.text = "";
            m_Value.text = m_AttribueInfo.GetValueDes();
            m_Arow.SetActive(false);
            m_AddValue.text = "";
        }

        private void RefreshUI2()
        {
            m_Title.text = "";
            m_Value.text = m_AttrInfo.GetValueDes();
            m_Arow.SetActive(true);

            // Only a strictly positive AddValue shows the arrow and the added-value text. Zero or
            // a negative value hides both objects; for example, AddValue 0 leaves only the base
            // value visible.
            if (m_AttrInfo.AddValue > 0)
            {
                m_Arow.SetActive(true);
                m_AddValue.gameObject.SetActive(true);
                m_AddValue.text = m_AttrInfo.GetAddValueDes();
            }
            else
            {
                m_Arow.SetActive(false);
                m_AddValue.gameObject.SetActive(false);
                m_AddValue.text = "";
            }
        }

        public void PlayEffect()
        {
        }

        public void ClickEvent()
        {
            if (MagicDragonDevelopWindow.View != null)
            {
                string text = "";
                // When neither entity is set, an empty string is still passed to
                // OpenShowAttribute.
                if (m_AttribueInfo != null)
                {
                    text = m_AttribueInfo.GetAttrTitle() + Lang.get("lansign1") + m_AttribueInfo.GetValueDes();
                }
                else if (m_AttrInfo != null)
                {
                    text = m_AttrInfo.GetAttrTitle() + Lang.get("lansign1") + m_AttrInfo.GetValueDes();
                }
                MagicDragonDevelopWindow.View.OpenShowAttribute(text);
            }
        }
    }
}
