/*
 * Lists where the item held in DropSourceModel.CacheData can be obtained, and shows that item's
 * name, quality colour and owned count. OnStart reads the source list when CacheData is set, finds
 * its nodes and loads an item icon prefab. Init runs only in that load callback; it fills the
 * header text and starts the scroll list, whose rows are DropSourceItem components. Two global
 * events keep the window current: bag changes redraw the header, and LevelFightCountChanged
 * reloads the list. Both are removed in OnDestroy. Closing resets the level ID, needed count and
 * shown item ID on DropSourceModel.
 */
using HonorFore.App;
using HonorFore.GUI;
using HonorCore.Config;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using HonorFore;

namespace GameLib
{
    public class DropSourceWindow : AorWindowBase
    {
        /// <summary>
        /// Holds each row component the scroll list has handed to Init, added once each.
        /// </summary>
        List<DropSourceItem> m_kItemList = new List<DropSourceItem>();
        List<DropSourceData> m_nDropList = new List<DropSourceData>();
        protected AorButton m_btnClose;
        private MyScrollList itemScrollList;
        #region 已有
        private Transform mItemRoot;
        private AorText mItemName;
        private AorText mItemNum;

        protected override void OnStart()
        {
            base.OnStart();
            // Without CacheData the list stays empty, so Init later shows zero rows.
            if (DropSourceModel.Instance.CacheData != null)
            {
                m_nDropList = DropSourceModel.Instance.GetDropSourceList();
            }
            m_btnClose = UIUtils.GetChild<AorButton>(gameObject, "Background/closeBtn/close");
            m_btnClose.onClick.AddListener(OnBtnCloseClick);
            mItemRoot = UIUtils.GetChild(transform, "DropItem/Item", true);
            mItemName = UIUtils.GetChild<AorText>(transform, "DropItem/Name", true);
            mItemNum = UIUtils.GetChild<AorText>(transform, "DropItem/Number", true);

            itemScrollList = UIUtils.GetChild<MyScrollList>(gameObject,"Scroll",true);
            // Init runs inside the prefab-load callback, so the header and rows appear only after
            // the icon prefab is loaded under mItemRoot.
            ItemPref.LoadPref((go) =>
            {
                ItemPref itemPref = go.GetComponent<ItemPref>();
                itemPref.SetData(DropSourceModel.Instance.CacheData);
                itemPref.ShowName(false);
                itemPref.ShowCount(false);
                Init();
            }, mItemRoot);

            // Bag changes only redraw the header text; fight-count changes rebuild the whole list.
            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAddOutBagList, OnRefreshRightPanelInfo);
            Main.Inst.GlobalEvent.AddEvent(eName.LevelFightCountChanged, RefreshView);

        }

        /// <summary>
        /// Listeners are removed here so the global event hub does not keep calling a destroyed
        /// window.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAddOutBagList, OnRefreshRightPanelInfo);
            Main.Inst.GlobalEvent.RemoveEvent(eName.LevelFightCountChanged, RefreshView);
        }
        void OnRefreshRightPanelInfo(params object[] args)
        {
            InitText();
        }
        void RefreshView(params object[] args)
        {
            // The list is fetched again because attempt counts on level rows change after a sweep.
            m_nDropList = DropSourceModel.Instance.GetDropSourceList();
            Init();
        }
        void Init()
        {
            InitText();
            // The scroll list calls back with a row transform and a data index. The same row
            // component may come back more than once, so it is added to m_kItemList only once and
            // rebound each time.
            itemScrollList.StartUpdataDragInfo(m_nDropList.Count, (_transform, index) =>
            {
                DropSourceItem item = _transform.gameObject.GetComponent<DropSourceItem>();
                if (!m_kItemList.Contains(item))
                    m_kItemList.Add(item);
                item.UpdateData(m_nDropList[index], this);
            });
        }
        void InitText()
        {
            // Branches on the runtime type of CacheData. Only the two item branches set the count
            // text; roles and equipment set just the name and colour.
            if (DropSourceModel.Instance.CacheData is RoleData)
            {
                RoleData roleData = DropSourceModel.Instance.CacheData as RoleData;
                RoleConfig lookRole = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(roleData.sid);
                mItemName.text = lookRole.name;
                mItemName.color = GameUtils.GetColorByQuality(lookRole.quality);
            }
            else if (DropSourceModel.Instance.CacheData is RoleConfig)
            {
                RoleConfig lookRole = DropSourceModel.Instance.CacheData as RoleConfig;
                mItemName.text = lookRole.name;
                mItemName.color = GameUtils.GetColorByQuality(lookRole.quality);
            }
            else if (DropSourceModel.Instance.CacheData is EquipData)
            {
                EquipData equipData = DropSourceModel.Instance.CacheData as EquipData;
                EquipConfig equip = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(equipData.sid);
                mItemName.text = equip.name;
                mItemName.color = GameUtils.GetColorByQuality(equip.quality);
            }
            else if (DropSourceModel.Instance.CacheData is EquipConfig)
            {
                EquipConfig equip = DropSourceModel.Instance.CacheData as EquipConfig;
                mItemName.text = equip.name;
                mItemName.color = GameUtils.GetColorByQuality(equip.quality);
            }
            else if (DropSourceModel.Instance.CacheData is ItemData)
            {
                ItemData itemData = DropSourceModel.Instance.CacheData as ItemData;
                // The cached ItemData is replaced by the bag's current entry for the same base ID,
                // so the count shown is the live count after bag changes.
                itemData = BagManager.Inst.GetItemDataBySid(itemData.baseData.id);
                ItemConfig item = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(itemData.sid);
                mItemName.text = item.name;
                mItemNum.text = Lang.get("HeroWindowRiseStar_1") + itemData.count;
                mItemName.color = GameUtils.GetColorByQuality(item.quality);
            }
            else if (DropSourceModel.Instance.CacheData is ItemConfig)
            {
                ItemConfig itemConfig = DropSourceModel.Instance.CacheData as ItemConfig;
                // Looks up the bag entry by config ID, so the owned count follows bag updates.
                ItemData itemData = BagManager.Inst.GetItemDataBySid(itemConfig.id);
                mItemName.text = itemConfig.name;
                mItemNum.text = Lang.get("Common_HasNum2", itemData.count);
                mItemName.color = GameUtils.GetColorByQuality(itemConfig.quality);
            }
        }

        void OnBtnCloseClick()
        {
            // Clears the drop-source state set while jumping to levels, so the next opening starts
            // from zero values.
            DropSourceModel.Instance.mLevelID = 0;
            DropSourceModel.Instance.NeedCount = 0;
            DropSourceModel.Instance.ShowItemID = 0;
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.DropSourceWindow);
        }
    }
    #endregion
}
