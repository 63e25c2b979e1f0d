/*
 * Shows one dragon skill as an icon, a name, a level and a lock state, and can report clicks.
 * Assigning Data redraws the view at once, so both SetData and the property setter refresh it. The
 * Show and Hide methods only toggle the name and level containers after that.
 */
using HonorCore;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class SkillShowItem:MonoSwitch
    {
        private AorRawImage m_Icon;
        private GameObject m_Lock;
        private GameObject m_TypePoint;
        private AorText m_Type;
        private AorText m_Lv;
        private AorText m_Name;
        private AorButton m_Btn;

        //===============
        private HonorCore.Misc.CallBack<MagicDragonSkillData> m_ClickEvent;

        public MagicDragonSkillData Data
        {
            get { return m_Data; }
            // The setter redraws at once, so it must only be used after OnAwake has found the
            // child references.
            set { m_Data = value; RefreshUI(); }
        }
        private MagicDragonSkillData m_Data;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Icon = transform.Find("root/icon").GetComponent<AorRawImage>();
            m_Lock = transform.Find("root/Lock").gameObject;
            m_TypePoint = transform.Find("root/type").gameObject;
            m_Type = transform.Find("root/type/type").GetComponent<AorText>();
            m_Lv = transform.Find("root/lvBG/lv").GetComponent<AorText>();
            m_Name = transform.Find("root/name/text").GetComponent<AorText>();

            m_Btn = GetComponent<AorButton>();
        }

        private void RefreshUI()
        {
            m_Icon.LoadImage(m_Data.ConfigData.SkillIconPath);
            bool isUnlock = m_Data.IsUnlock;
            m_Lock.SetActive(!isUnlock);
            // The type marker is always hidden here and its text cleared.
            m_TypePoint.SetActive(false);
            m_Type.text = "";
            m_Lv.text = Lang.get("MagicDragon_Tab_10", m_Data.GetLv().ToString());
            // The level badge follows the unlock state: a locked skill hides it, so ShowLv is
            // needed afterwards to show it anyway. Any new Data resets this.
            m_Lv.transform.parent.gameObject.SetActive(isUnlock);
            m_Name.text = m_Data.ConfigData.SkillName;
        }


        /// <summary>
        /// 隐藏名字
        /// </summary>
        public void HideName()
        {
            // Hiding the parent removes the name's frame along with the text, and RefreshUI never
            // restores it.
            m_Name.transform.parent.gameObject.SetActive(false);
        }


        /// <summary>
        /// 显示名字
        /// </summary>
        public void ShowName()
        {
            m_Name.transform.parent.gameObject.SetActive(true);
        }


        /// <summary>
        /// 隐藏等级
        /// </summary>
        public void HideLv()
        {
            m_Lv.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// 显示等级
        /// </summary>
        public void ShowLv()
        {
            m_Lv.transform.parent.gameObject.SetActive(true);
        }


        /// <summary>
        /// 设置点击事件
        /// </summary>
        /// <param name="clickEvent"></param>
        public void SetData(MagicDragonSkillData _data,HonorCore.Misc.CallBack<MagicDragonSkillData> clickEvent = null)
        {
            // Data is assigned first, which redraws the view before the callback is stored.
            Data = _data;
            m_ClickEvent = clickEvent;

            // Earlier listeners are cleared so repeated SetData calls leave at most one. Passing
            // no callback leaves the button with no listener.
            m_Btn.onClick.RemoveAllListeners();
            if (clickEvent != null)
            {
                m_Btn.onClick.AddListener(OnCkilck);
            }
        }

        private void OnCkilck()
        {
            if (m_ClickEvent != null)
            {
                // Passes Data as it is at click time, not as it was when the callback was set.
                m_ClickEvent(Data);
            }
        }
    }
}
