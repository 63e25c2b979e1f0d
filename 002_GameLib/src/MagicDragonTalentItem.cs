/*
 * Displays one dragon talent slot. Init stores the dragon data and the talent config, and
 * RefreshUI draws the talent's required star count. It also shows the lock overlay when the
 * dragon's star is below that requirement. The talent icon sits in an item prefab that is loaded
 * once under the Point child and reused after that. SetBtnClickEvent routes this object's button
 * to a single stored callback, and Init needs the references that OnAwake found.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Net;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class MagicDragonTalentItem : MonoSwitch
    {
        private Transform m_Point;
        private StarPanel m_StarPanel;
        private GameObject m_Lock;
        private AorButton m_Btn;

        //========data==========
        private MagicDragonData m_Data;
        private MagicDragonTalentEffectConfig m_TalentConfig;
        //==============
        private ItemPrefBase m_Item;
        private HonorCore.Misc.CallBack m_BtnCallBack;
        public override void OnAwake()
        {
            base.OnAwake();
            m_Point = transform.Find("Point");
            m_StarPanel = transform.Find("starpanel").GetComponent<StarPanel>();
            m_Lock = transform.Find("Lock").gameObject;
            m_Btn = GetComponent<AorButton>();
        }

        /// <summary>
        /// Both values are stored before RefreshUI, which reads them, so calling Init again with
        /// new values redraws the same slot.
        /// </summary>
        public void Init(MagicDragonData data,MagicDragonTalentEffectConfig talent)
        {
            m_Data = data;
            m_TalentConfig = talent;
            RefreshUI();
        }

        public void RefreshUI()
        {
            // Both arguments are the required star count, so every visible star is filled:
            // openStar 3 shows three filled stars. InitStar also reactivates the panel.
            m_StarPanel.InitStar(m_TalentConfig.openStar, m_TalentConfig.openStar);
            // A slot is locked when, for example, the dragon has star 2 and openStar is 3. The
            // star panel is then hidden right after InitStar showed it, while an unlocked slot
            // keeps it visible.
            if (m_Data.star < m_TalentConfig.openStar)
            {
                m_Lock.SetActive(true);
                m_StarPanel.gameObject.SetActive(false);
            }
            else
            {
                m_Lock.SetActive(false);
            }
            InitItem(m_TalentConfig);
        }

        private void InitItem(MagicDragonTalentEffectConfig config)
        {
            // The first load and later refreshes both show the passed config.
            if (m_Item == null)
            {
                HonorFore.Asset.ResourceTool.CreatObj("CommRes/Common/Items/ItemPref", (obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    // The load finishes later, so this component may already be destroyed by then.
                    // In that case the new object is destroyed rather than left without a parent.
                    if (this == null || gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    m_Item = obj.GetComponent<ItemPrefBase>();
                    obj.transform.SetParent(m_Point, false);
                    m_Item.SetData(config.openStar, config.icon, null);
                    m_Item.HideQualityBg();
                });
            }
            else
            {
                m_Item.SetData(config.openStar, config.icon, null);
                m_Item.HideQualityBg();
            }
        }

        public void HideStar()
        {
            m_StarPanel.gameObject.SetActive(false);
        }

        public void ShowStar()
        {
            m_StarPanel.gameObject.SetActive(true);
        }

        public void ShowQualitBg()
        {
            m_Item.ShowQualityBg();
        }

        /// <summary>
        /// Listeners are removed first so repeated calls leave at most one. A null callback just
        /// clears the button.
        /// </summary>
        public void SetBtnClickEvent(HonorCore.Misc.CallBack callBack)
        {
            m_BtnCallBack = callBack;
            m_Btn.onClick.RemoveAllListeners();
            if (callBack != null)
            {
                m_Btn.onClick.AddListener(ClickEvent);
            }
        }

        private void ClickEvent()
        {
            if (m_BtnCallBack != null)
            {
                m_BtnCallBack();
            }
        }
    }
}
