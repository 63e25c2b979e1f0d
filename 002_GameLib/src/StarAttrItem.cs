/*
 * Shows one attribute row: a title as an atlas icon or as localized text, the current value, and
 * an added value with an arrow when there is one. Init does all the drawing and relies on the
 * references found in OnAwake.
 */
using HonorCore;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class StarAttrItem : MonoSwitch
    {
        private AorImage m_Titil;
        private AorText m_Value;
        private AorText m_AddValue;
        private GameObject m_Arow;
        private AorButton m_IconBtn;
        private AorText m_TitilText; //Title显示成文字
        Color red = new Color(0.937254909f, 0.180392161f, 0.270588249f);
        Color green = new Color(0.2078431f, 0.827451f, 0.5921569f);
        Color normal = new Color(0.7058824f, 0.7215686f, 0.854901969f);

        private AttributeEntity m_Attr;
        public override void OnAwake()
        {
            base.OnAwake();
            m_Titil = transform.Find("title").GetComponent<AorImage>();
            m_TitilText = transform.Find("titleText").GetComponent<AorText>();
            m_Value = transform.Find("value").GetComponent<AorText>();
            m_AddValue = transform.Find("addvalue").GetComponent<AorText>();
            m_Arow = transform.Find("arow").gameObject;
            m_IconBtn = m_Titil.GetComponent<AorButton>();
        }

        public void Init(AttributeEntity attr,bool isShowTitle)
        {
            SetIcon(attr.AttributeType, isShowTitle);
            m_Value.text = attr.GetValueDes();
            // A zero added value clears the text and hides the arrow, so no zero increase is
            // shown.
            if(attr.AddValue != 0)
            {
                m_AddValue.text = attr.GetAddValueDes();
                m_Arow.SetActive(true);
            }
            else
            {
                m_AddValue.text = "";
                m_Arow.SetActive(false);
            }
        }

        /// <summary>
        /// When isShowTitle is true, exactly one of the icon and the text title is visible, and
        /// when it is false neither is. If UIUtils returns an icon name for the attribute type, the
        /// icon loads from the common RGB atlas. Otherwise the type string is used as a
        /// localization key for the text title.
        /// </summary>
        void SetIcon(string type, bool isShowTitle = true)
        {
            if (!isShowTitle)
            {
                m_Titil.gameObject.SetActive(false);
                m_TitilText.gameObject.SetActive(false);
            }
            else
            {
                string icon = UIUtils.GetAttributeIcon(type);
                if (!string.IsNullOrEmpty(icon))
                {
                    m_Titil.gameObject.SetActive(true);
                    m_Titil.LoadImage("Atlas/Common/RGB/Common_RGB", icon);
                    m_TitilText.gameObject.SetActive(false);
                }
                else
                {
                    m_Titil.gameObject.SetActive(false);
                    m_TitilText.gameObject.SetActive(true);
                    m_TitilText.text = Lang.get(type);
                }
            }
        }
    }
}
