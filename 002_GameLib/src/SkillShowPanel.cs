/*
 * Shows one skill's details in a popup panel. Assigning Data stores the skill and refills the
 * icon, name, magic cost, cooldown and description. OnAwake finds the child widgets by path and
 * makes the mask button hide the panel, so it must run before Data is set. The icon item is
 * created asynchronously the first time and reused after that.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorFore;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class SkillShowPanel : MonoSwitch
    {
        private Transform m_IconPoint;
        private AorText m_Name;
        private AorText m_MoLiXiaohao;
        private AorText m_CD;
        private AorText m_Describe;
        private AorButton m_CloseBtn;
        private MagicDragonSkillData m_Data;
        private SkillShowItem m_SkillItem;

        /// <summary>
        /// Setting this refreshes the UI at once, so the fields found in OnAwake must already
        /// exist.
        /// </summary>
        public MagicDragonSkillData Data
        {
            set
            {
                m_Data = value;
                RefreshUI();
            }
            get { return m_Data; }
        }
        
        public override void OnAwake()
        {
            base.OnAwake();
            m_IconPoint = transform.Find("content/upPanel/iconPoint");
            m_Name = transform.Find("content/upPanel/Panel/name/text").GetComponent<AorText>();
            m_MoLiXiaohao = transform.Find("content/upPanel/Panel/molixiaohao/text").GetComponent<AorText>();
            m_CD = transform.Find("content/upPanel/Panel/cd/text").GetComponent<AorText>();
            m_Describe = transform.Find("content/describe/text").GetComponent<AorText>();
            m_CloseBtn = transform.Find("mask").GetComponent<AorButton>();
            m_CloseBtn.onClick.AddListener(Close);
        }

        private void RefreshUI()
        {
            SetSkill();
            m_Name.text = m_Data.ConfigData.SkillName;
            // The localized label is followed by the cost, which is appended through string
            // concatenation.
            m_MoLiXiaohao.text = Lang.get("MagicDragon_tips15") + m_Data.MagicCost;
            m_CD.text = Lang.get("MagicDragon_tips16") + m_Data.CooldownTime;
            m_Describe.text = m_Data.Describe;
        }

        private void SetSkill()
        {
            // The first call loads the item prefab asynchronously, and m_SkillItem stays null
            // until the callback runs.
            if (m_SkillItem == null)
            {
                ResourceTool.CreatObj("TSUprefabs/MagicDragonInfoShowWindow/SkillShowItem", (obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }

                    // If the panel was destroyed before loading finished, the new object is
                    // destroyed rather than parented.
                    if (this == null || gameObject == null)
                    {
                        UnityEngine.Object.Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(m_IconPoint, false);
                    m_SkillItem = obj.GetComponent<SkillShowItem>();
                    // This reads m_Data when the callback runs, so a skill assigned during loading
                    // is the one shown.
                    m_SkillItem.SetData(m_Data);
                    m_SkillItem.HideName();
                });
            }
            else
            {
                m_SkillItem.SetData(m_Data);
                m_SkillItem.HideName();
            }
        }

        private void Close()
        {
            // The panel is only hidden, so it and its cached item stay for reuse.
            gameObject.SetActive(false);
        }
	}
}
