/*
 * Skill icons with single selection. SkillItemBase keeps one static chosen item shared by every
 * instance. SetSelect hides the previous choice, marks this item, and fires ClickCallBack with its
 * skill data; destroying the chosen item clears the choice. MagicDragonSkillItem shows a skill's
 * icon, level, lock mask and upgrade arrow when Data is set, and scales itself up by 10% while
 * selected.
 */
using HonorCore;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.GUI.AorUI.Components;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameLib
{
    class MagicDragonSkillItem : SkillItemBase
    {
        AorText m_LvLabel;
        GameObject m_Arrow;
        GameObject m_LockMask;

        private Transform m_ItemPoint;
        private AorButton m_Btn;
        /// <summary>
        /// Created asynchronously on the first InitItem and reused afterwards.
        /// </summary>
        private ItemPrefBase m_ItemBase;

        public MagicDragonSkillData Data
        {
            set
            {
                m_Data = value;
                RefreshUI();
            }
            get
            {
                return m_Data;
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();

            m_LvLabel = transform.Find("Lvpanel/lvBg/value").GetComponent<AorText>();
            m_Arrow = transform.Find("arrow").gameObject;
            m_LockMask = transform.Find("lockMask").gameObject;
            m_ItemPoint = transform.Find("ItemRoot");
            m_Btn = transform.GetComponent<AorButton>();

            m_Btn.onClick.AddListener(OnClickEvent);
        }

        private void RefreshUI()
        {
            // On the first call InitItem only starts the load, so m_ItemBase is still null below
            // and the load callback fills the icon instead.
            InitItem();

            if (m_ItemBase != null)
            {
                m_ItemBase.SetData(m_Data.ConfigData.SkillQuality, m_Data.ConfigData.SkillIconPath, null);
                m_ItemBase.SetSkillBg();
            }
            // Level text appears only for unlocked skills. The arrow follows IsUp, which also
            // checks bag counts.
            m_LvLabel.text = m_Data.IsUnlock ? Lang.get("MagicDragon_Tab_10" , m_Data.GetLv()) : "";
            m_LockMask.SetActive(!m_Data.IsUnlock);
            m_Arrow.SetActive(m_Data.IsUp);
        }

        private void InitItem()
        {
            if (m_ItemBase == null)
            {
                HonorFore.Asset.ResourceTool.CreatObj("CommRes/Common/Items/ItemPref", (obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    // If this item was destroyed during the load, the loaded prefab is discarded.
                    if (this == null || this.gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }

                    obj.transform.SetParent(m_ItemPoint, false);
                    m_ItemBase = obj.GetComponent<ItemPrefBase>();

                    // m_Data is read when the load completes, so the latest assigned skill is
                    // shown.
                    m_ItemBase.SetData(m_Data.ConfigData.SkillQuality, m_Data.ConfigData.SkillIconPath, null);
                    m_ItemBase.ShowQualityBg();
                });
            }
            else
            {
                m_ItemBase.SetData(m_Data.ConfigData.SkillQuality, m_Data.ConfigData.SkillIconPath, null);
            }
        }

        private void OnClickEvent()
        {
            // The click goes through SetSelect, which ignores a click on the item that is already
            // chosen.
            SetSelect();
        }

        public override void HideSelect()
        {
            base.HideSelect();

            transform.localScale = Vector3.one;
        }

        public override void ShowSelect()
        {
            base.ShowSelect();

            // A selected item is scaled to 1.1 on x and y; HideSelect resets it to one.
            transform.localScale = new Vector3(1.1f, 1.1f, 1f);
        }
    }

    class SkillItemBase : MonoSwitch
    {
        /// <summary>
        /// Static, so there is one chosen item across all SkillItemBase instances.
        /// </summary>
        private static SkillItemBase m_ChooseItem;
        public CallBack<MagicDragonSkillData> ClickCallBack;
        protected MagicDragonSkillData m_Data;
        public int index;

        public virtual void SetSelect()
        {
            // Re-selecting the chosen item returns early, so neither the selection visuals nor the
            // callback run again.
            if (m_ChooseItem != null && m_ChooseItem == this)
            {
                return;
            }
            if (m_ChooseItem != null)
            {
                m_ChooseItem.HideSelect();
            }
            // The old item is hidden before this one becomes current and is shown, and only then
            // does the callback run.
            m_ChooseItem = this;
            ShowSelect();
            if (ClickCallBack != null)
            {
                ClickCallBack(m_Data);
            }
        }
        public virtual void HideSelect()
        {

        }
        public virtual void ShowSelect()
        {
          
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Clearing the field keeps the static choice from pointing at a destroyed item.
            if (m_ChooseItem != null && m_ChooseItem == this)
            {
                m_ChooseItem = null;
            }
        }

        public bool IsSelect
        {
            get
            {         
                // True when any item is chosen, not necessarily this one; IsChooseSelf checks this
                // instance.
                return m_ChooseItem != null;
            }
        }

        public bool IsChooseSelf
        {
            get
            {
                return m_ChooseItem != null && m_ChooseItem == this;
            }
        }

        public static SkillItemBase ChooseItem
        {
            get
            {
                return m_ChooseItem;
            }
        }
    }
}
