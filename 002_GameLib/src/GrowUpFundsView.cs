/*
 * A two-tab fund window, where the selected tab index is kept in m_currentType and decides both
 * the panel shown and the fund list drawn. OnStart finds the child objects, wires the buttons and
 * tabs, and ends with InitPanelView. InitPanelView shows the panel for the current type and then
 * calls RefreshListPanel. RefreshListPanel reloads nowDataList from GrowUpFundsModel, so
 * RefreshItem can fill each recycled scroll item by index, and it updates one red point per tab. A
 * purchase first checks the VIP level and then the currency, and redraws everything from the
 * BuyFunds callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorCore;
using HonorCore.Misc;
using HonorCore.Enent;
using HonorFore.GUI;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using DG.Tweening;
using HonorFore.App;
using HonorCore.Config;

namespace GameLib
{
    public class GrowUpFundsView : AorWindowBase
    {
        public override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnStart()
        {
            base.OnStart();
            var closeBtn = UIUtils.GetChild<AorButton>(gameObject, "Window#/closeBtn");
            // The window is closed through the window manager by its window type rather than by
            // deactivating this object.
            closeBtn.onClick.AddListener(() => ShowWindowManager.Instance.CloseUI(Def.eWindowType.GrowUpFundsView));
            scrollList = UIUtils.GetChild<MyScrollList>(gameObject, "Window#/Scroll");
            var tabOne = Lang.get("GrowUpFundsView_1");
            var tabTwo = Lang.get("GrowUpFundsView_2");
            // The order of these labels sets the tab indices: the first label is index 0 and the
            // second is 1, matching the two branches in InitPanelView.
            var strLst = new List<String>() { tabOne, tabTwo };
            m_PageTagManager = UIUtils.GetChild<PageTagManager>(this.transform, "Window#/Tab/TopPageTagPref");
            m_PageTagManager.InitTopPageTag_V2(strLst, OnTagChange);
            var pageTagObject =  m_PageTagManager.GetTagObjects();
            // Red points are stored in tab order, so UpdateRedPoint can pass each list index
            // straight to the model as a fund type.
            for (int i = 0; i < pageTagObject.Count; i++)
            {
                var child = UIUtils.GetChild(pageTagObject[i], "RedPointPref");
                m_objRedPoints.Add(child); 
                var image = UIUtils.GetChild<AorImage>(child, "Tip");
                image.LoadImage("Atlas/Common/RGB/Common_RGB", "Common_RedPoint", null, "Atlas/Common/RGB/CommonRGBMat");
            }

            m_objGrowFund = UIUtils.GetChild(gameObject, "Window#/GrowUpFund");
            m_objGrowFund_HasBuy = UIUtils.GetChild(m_objGrowFund, "Tip_Buy");

            m_txtGrowFund_Vip = UIUtils.GetChild<Text>(m_objGrowFund, "Buy/Text_Vip"); 
            m_txtGrowFund_BuyNum = UIUtils.GetChild<Text>(m_objGrowFund, "Txt_BuyNum");
            m_txtGrowFund_NeedVip = UIUtils.GetChild<Text>(m_objGrowFund, "Buy/Text_NeedVip");
            m_txtGrowFund_GetGold = UIUtils.GetChild<Text>(m_objGrowFund, "Text_Gold");
            m_txtGrowFund_Price = UIUtils.GetChild<Text>(m_objGrowFund, "Txt_Price");
            m_txtGrowFund_Gold = UIUtils.GetChild<Text>(m_objGrowFund, "Txt_Gold");
            m_objGrowFund_Buy = UIUtils.GetChild(m_objGrowFund, "Buy");
            m_btnGrowFund_Buy = UIUtils.GetChild<AorButton>(m_objGrowFund, "Buy/buyBtn");
            m_btnGrowFund_Buy.onClick.AddListener(OnBtnBuyClick);

            m_objServerFund = UIUtils.GetChild(gameObject, "Window#/ServerFund");
            m_txtServerFund_HasBuyNum = UIUtils.GetChild<Text>(m_objServerFund, "Text_BuyNum");
            m_btnServerFund_BuyJump = UIUtils.GetChild<AorButton>(m_objServerFund, "buyBtn");
            m_btnServerFund_BuyJump.onClick.AddListener(OnBtnBuyJumpClick);

            // Unless a tab change has already set m_currentType, it is still 0 here, so the first
            // draw shows the growth-fund panel.
            InitPanelView();
        }

        MyScrollList scrollList;

        /// <summary>
        /// Snapshot of the list for the current type. RefreshItem indexes into it, so it must be
        /// replaced before its Count is handed to the scroll list.
        /// </summary>
        List<GrowUpFundData> nowDataList;
        /// <summary>
        ///刷新页面上方成长基金的视图
        /// </summary>
        public void RefreshListPanel()
        {
            nowDataList = GrowUpFundsModel.Instance.OnGetListByType(m_currentType);
            // The scroll list gets the item count, a per-index fill callback and the item prefab
            // path, and calls RefreshItem with an item transform and its data index.
            scrollList.StartUpdataDragInfo( nowDataList.Count, RefreshItem, "TSUprefabs/GrowUpFundsView/GrowUpFundItem");
            UpdateRedPoint();
        }

        void UpdateRedPoint()
        {
            // Index i is both the tab position and the fund type asked about, so each tab's red
            // point reflects whether that type has a fund ready to collect.
            for (int i = 0; i < m_objRedPoints.Count; i++)
            {
                m_objRedPoints[i].SetActive(GrowUpFundsModel.Instance.CheckHasFundEnableGet(i));
            }
        }

        private PageTagManager m_PageTagManager;
		private int m_currentType;

        private GameObject m_objGrowFund;
        private GameObject m_objServerFund;
        private GameObject m_objGrowFund_HasBuy;
        private AorButton m_btnGrowFund_Buy;
        private GameObject m_objGrowFund_Buy;
        private Text m_txtGrowFund_BuyNum;
        private Text m_txtGrowFund_Vip;
        private Text m_txtGrowFund_NeedVip;
        private Text m_txtGrowFund_GetGold;
        private Text m_txtGrowFund_Gold;
        private Text m_txtGrowFund_Price;
        private List<GameObject> m_objRedPoints = new List<GameObject>();

        private AorButton m_btnServerFund_BuyJump;
        private Text m_txtServerFund_HasBuyNum;

        /// <summary>
        /// 显示成长基金
        /// </summary>
        void ShowGrowUpFund()
        {
            m_objGrowFund.SetActive(true);
            m_objServerFund.SetActive(false);

            m_txtGrowFund_Price.text = GrowUpFundsModel.Instance.Price.ToString();
            // With VipLvLimit 3, this shows "VIP3".
            m_txtGrowFund_NeedVip.text = string.Format("VIP{0}", GrowUpFundsModel.Instance.VipLvLimit);
            m_txtGrowFund_BuyNum.text = GrowUpFundsModel.Instance.ServerBuyCount.ToString();

            m_txtGrowFund_Gold.text = GrowUpFundsModel.Instance.TotalDiamondCount.ToString();
            m_txtGrowFund_GetGold.text = Lang.get("GrowUpFundsView_5", GrowUpFundsModel.Instance.GotDiamondCount,
                GrowUpFundsModel.Instance.RemainDiamondCount);

            m_txtGrowFund_Vip.text = Lang.get("GrowUpFundsView_4", PlayerModel.Inst.VipLv);
            // Only one of the buy block and the bought tip is visible at a time.
            if (GrowUpFundsModel.Instance.Bought)
            {
                m_objGrowFund_Buy.gameObject.SetActive(false);
                m_objGrowFund_HasBuy.SetActive(true);
            }
            else
            {
                m_objGrowFund_Buy.gameObject.SetActive(true);
                m_objGrowFund_HasBuy.SetActive(false);
            }
        }

        void OnBtnBuyClick()
        {
            // The VIP check runs before the currency check. With VipLv 2 and a limit of 3, the VIP
            // dialog appears even when currency is enough. Each failed check opens a confirm
            // dialog that leads to the recharge guide, then returns without buying.
            if (PlayerModel.Inst.VipLv < GrowUpFundsModel.Instance.VipLvLimit)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("GrowUpFundsView_10"), 
                    Lang.get("Common_Title"),
                    Lang.get("GrowUpFundsView_11"),
                    (arg) =>
                    {
                        FunctionGuide.Instance.GuideRecharge();
                    });
                return;
            }
            if (PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb) < GrowUpFundsModel.Instance.Price)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("GrowUpFundsView_12"),
                    Lang.get("Common_Title"),
                    Lang.get("GrowUpFundsView_11"),
                    (arg) =>
                    {
                        FunctionGuide.Instance.GuideRecharge();
                    });
                return;

            }
            // The redraw happens only in the purchase callback, so the bought state and counts
            // update once the model reports back.
            GrowUpFundsModel.Instance.BuyFunds(() =>
                {
                    InitPanelView();
                });
        }

        /// <summary>
        /// 显示开服基金
        /// </summary>
        void ShowServerFund()
        {

            m_objGrowFund.SetActive(false);
            m_objServerFund.SetActive(true);
            m_txtServerFund_HasBuyNum.text = GrowUpFundsModel.Instance.ServerBuyCount.ToString();
            // After the fund is bought, the jump button is hidden.
            if (GrowUpFundsModel.Instance.Bought )
            {
                m_btnServerFund_BuyJump.gameObject.SetActive(false);
            }
            else
            {
                m_btnServerFund_BuyJump.gameObject.SetActive(true);
            }

        }

        void OnBtnBuyJumpClick()
        {
            // The growth-fund tab is selected through the tag manager instead of by setting
            // m_currentType directly.
            m_PageTagManager.TagClick(0);
        }

        public void InitPanelView()
        {
            // A type other than 0 or 1 changes neither panel, but the list below is still
            // refreshed.
            if (m_currentType.Equals(0))
            {
                ShowGrowUpFund();
            }
            else if (m_currentType.Equals(1))
            {
                ShowServerFund();
            }

            RefreshListPanel();
        }

        /// <summary>
        /// 刷新单个基金Item
        /// </summary>
        void RefreshItem(Transform t, int index)
        {
            var item = t.GetComponent<GrowUpFundItem>();
            // The index must be below the nowDataList.Count passed in RefreshListPanel.
            item.InitView(nowDataList[index], this, m_currentType);
        }

        /// <summary>
        /// 按钮点击
        /// </summary>
        void OnTagChange(int index, GameObject newObj, GameObject oldObj)
        {
            // The tab index becomes the fund type, and a full redraw follows.
            m_currentType = index;
            InitPanelView();
        }
    }
}
