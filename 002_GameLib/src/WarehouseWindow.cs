/*
 * Shows, for forage, wood, mineral and iron, the amount held outside the protected stock, split
 * into the part within the protected limit and the excess, with bars measured against the storage
 * limit. OnStart finds the window nodes, builds one row helper per resource, draws once and
 * subscribes to resource updates. RefreshView redraws every row and fills the header with forage's
 * storage and protection limits and the warehouse level.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.GUI.AorUI;
using HonorFore.App;
using HonorCore;

namespace GameLib
{
    public class WarehouseWindow : AorWindowBase
    {
        #region 内部通用类
        /// <summary>
        /// Binds one resource row's two texts and two sliders; UpdateData fills them from the
        /// player's current counts.
        /// </summary>
        private class SpecResourceItem
        {
            private GameObject m_objItem;
            private Text m_Text;
            private Text m_txtNum; //Txt_Sum
            private Slider m_sldSum;
            private Slider m_sldProtect;

            public SpecResourceItem(GameObject obj)
            {
                m_objItem = obj;
                m_txtNum = UIUtils.GetChild<Text>(m_objItem, "Sld_Protect/Txt_Sum");
                m_Text = UIUtils.GetChild<Text>(m_objItem, "Num/Text");
                m_sldSum = UIUtils.GetChild<Slider>(m_objItem, "Sld_Sum");
                m_sldProtect = UIUtils.GetChild<Slider>(m_objItem, "Sld_Protect");
            }

            public void UpdateData(ResType type)
            {
                ResType safeType = GameUtils.GetSafeResType(type);
                ItemData itemData = ItemData.GetNewItemData((long)type);

                long total = PlayerModel.Inst.GetCoinCount(type);
                long protectNum = PlayerModel.Inst.GetCoinCount(safeType);
                // The count of the matching safe resource type is subtracted from the total held.
                long ableUseNum = total - protectNum;

                long totalLimitNum = WarehouseModel.Inst.GetNowLvStorageLimit(type);
                long ableUseLimit = WarehouseModel.Inst.GetNowLvProtectedLimit(type);

                // dangerNum is min(usable, protected limit) and fineNum is the rest. E.g. total
                // 1500 with 300 safe gives 1200 usable. A limit of 1000 then splits it into 1000 +
                // 200, and a storage limit of 5000 gives bars 0.24 and 0.2.
                long dangerNum = ableUseNum > ableUseLimit ? ableUseLimit : ableUseNum;
                long fineNum = ableUseNum - ableUseLimit > 0 ? ableUseNum - ableUseLimit : 0L;
                m_txtNum.text = GameUtils.NumToFormatString(ableUseNum);
                // The amount within the limit is shown in green, followed by " + " and the excess.
                m_Text.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, GameUtils.NumToFormatString(dangerNum)) + " + " + GameUtils.NumToFormatString(fineNum);

                // Both bars are fractions of the storage limit, so a Slider with the default 0..1
                // range shows them directly.
                m_sldSum.value = (float)ableUseNum / (float)totalLimitNum;
                m_sldProtect.value = (float)dangerNum / (float)totalLimitNum;
            }
        }
        #endregion

        //Window
        private SpecResourceItem m_kForage;
        private SpecResourceItem m_kWood;
        private SpecResourceItem m_kMineral;
        private SpecResourceItem m_kIron;
        private Text mWareHouseProtect;
        private Text mWareHouseLimit;
        private Text m_txtLevel;
        private AorRawImage m_imgIcon;

        protected override void OnStart()
        {
            base.OnStart();
            GameObject winObj = UIUtils.GetChild(this.gameObject, "Window#");
            AorButton closeBtn = UIUtils.GetChild<AorButton>(winObj, "closeBtn/close");
            closeBtn.onClick.AddListener(Close);
            mWareHouseLimit = UIUtils.GetChild<Text>(winObj, "Limit/Writing");
            mWareHouseProtect = UIUtils.GetChild<Text>(winObj, "Protect/Writing");
            m_txtLevel = UIUtils.GetChild<Text>(winObj, "Lv/Txt_Level");
            GameObject resPanelObj = UIUtils.GetChild(winObj, "ResPanel");
            GameObject itemObj = UIUtils.GetChild(resPanelObj, "Forage");
            m_kForage = new SpecResourceItem(itemObj);
            itemObj = UIUtils.GetChild(resPanelObj, "Wood");
            m_kWood = new SpecResourceItem(itemObj);
            itemObj = UIUtils.GetChild(resPanelObj, "Mineral");
            m_kMineral = new SpecResourceItem(itemObj);
            itemObj = UIUtils.GetChild(resPanelObj, "Iron");
            m_kIron = new SpecResourceItem(itemObj);
            RefreshView();
            // Every resource update event redraws the whole window.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnReceiveResUpdate);
            // This is a static flag, so resetting it affects every AorButton, not just this
            // window's.
            AorButton.IsDisableAllBtn = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnReceiveResUpdate);
        }

        private void OnReceiveResUpdate(object[] args)
        {
            RefreshView();
        }

        public void RefreshView()
        {
            m_kForage.UpdateData(ResType.Res_Forage);
            m_kWood.UpdateData(ResType.Res_Wood);
            m_kMineral.UpdateData(ResType.Res_Mineral);
            m_kIron.UpdateData(ResType.Res_Iron);

            // The header shows forage's limits only; the other types' limits do not appear there.
            long totalLimitNum = WarehouseModel.Inst.GetNowLvStorageLimit(ResType.Res_Forage);
            long ableUseLimit = WarehouseModel.Inst.GetNowLvProtectedLimit(ResType.Res_Forage);
            mWareHouseLimit.text = GameUtils.NumToFormatString(totalLimitNum);
            mWareHouseProtect.text = GameUtils.NumToFormatString(ableUseLimit);
            m_txtLevel.text = Lang.get("Common_Level",WarehouseModel.Inst.Data.LV);
        }

        private void Close()
        {
            // Closing goes through ShowWindowManager by window type.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.WarehouseWindow);
        }
    }
}
