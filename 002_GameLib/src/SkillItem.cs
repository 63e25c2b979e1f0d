using HonorCore.Misc;
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Hero skill tile: icon, lock, level badge and name of one skill; a click runs the handler
    /// given with the data.
    /// </summary>
    public class SkillItem : MonoSwitch
    {
        private AorRawImage m_Icon;
        private GameObject m_Lock;
        private AorText m_Lv;
        private AorText m_Name;
        private AorButton m_Btn;
        private CallBack m_ClickEvent;

        private void FindChildren()
        {
            if (m_Btn != null)
            {
                return;
            }
            m_Icon = transform.Find("root/icon").GetComponent<AorRawImage>();
            m_Lock = transform.Find("root/Lock").gameObject;
            m_Lv = transform.Find("root/lvBG/lv").GetComponent<AorText>();
            m_Name = transform.Find("root/name/text").GetComponent<AorText>();
            m_Btn = GetComponent<AorButton>();
            m_Btn.onClick.AddListener(() =>
            {
                if (m_ClickEvent != null)
                {
                    m_ClickEvent();
                }
            });
        }

        /// <summary>
        /// A skill of a hero the player has: its level, and locked until it is open.
        /// </summary>
        public void InitSkillData(SkillData data, bool isOpen, CallBack clickEvent)
        {
            InitData(data.baseData, clickEvent);
            m_Lock.SetActive(!isOpen);
            m_Lv.text = Lang.get("MagicDragon_Tab_10", data.Lv.ToString());
            m_Lv.transform.parent.gameObject.SetActive(isOpen);
        }

        /// <summary>
        /// A skill by its config only: unlocked, without a level.
        /// </summary>
        public void InitData(SkillConfig config, CallBack clickEvent)
        {
            FindChildren();
            m_ClickEvent = clickEvent;
            m_Icon.LoadImage(config.icon);
            m_Name.text = config.name;
            m_Lock.SetActive(false);
            m_Lv.transform.parent.gameObject.SetActive(false);
        }

        public void SetActiveName(bool isShow)
        {
            FindChildren();
            m_Name.transform.parent.gameObject.SetActive(isShow);
        }

        public void SetActiveLv(bool isShow)
        {
            FindChildren();
            m_Lv.transform.parent.gameObject.SetActive(isShow);
        }
    }
}
