/*
 * Browses the limited-time gift packs returned by LimitTimeGiftModel.GetCurNeedShowDatas one at a
 * time, with left/right buttons, an award grid, a price and a countdown. m_nAllDatas, m_nCurIndex
 * and m_nCurData hold the current list and selection. RefreshInfo turns the index into a pack and
 * draws the header, and RefreshAward fills the grid and the price for that pack. The grid, the
 * one-second timer and the buy-success subscription start only after the BagItem prefab has
 * loaded, and the coin-balance panel is added only in coin mode. Navigation, a purchase and expiry
 * all reload the list and go through RefreshAll, and an empty list closes the window.
 */
using System;
using System.Collections.Generic;

using HonorCore;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;


using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;


namespace GameLib
{
    class LimitTimeHelpView : MonoSwitch
    {
        AorButton m_btnClose;
        AorButton m_btnBuy;
        Text m_txtBuyNum;
        AorButton m_btnLeft;
        AorButton m_btnRight;
        AorImage m_imgRole;
        AorRawImage m_imgGift;
        Text m_txtGold;
        Text m_txtValue;
        Text m_txtMaxBuyTimes;
        Text m_txtTime;
        Text m_txtGiftDesc;

        GameObject m_objItemPref;
        GameObject m_objGrid;

        GameObject m_objTecentCoin;
        AorButton m_btnTecentCoin;
        RectTransform m_rectTecentCoin;
        Text m_txtTecentCoin;
        List<ItemPref> m_kAwards = new List<ItemPref>();

        /// <summary>
        /// An index into m_nAllDatas that RefreshInfo clamps to the last entry. m_nCurData is the
        /// pack it resolved to, kept by reference so the navigation buttons can find it again after
        /// a reload.
        /// </summary>
        int m_nCurIndex;
        LimitTimeGiftDataBase m_nCurData;
        List<LimitTimeGiftDataBase> m_nAllDatas = new List<LimitTimeGiftDataBase>();

        protected override void OnStart()
        {
            base.OnStart();

            GameObject objWindow = UIUtils.GetChild(gameObject, "Window#");

            m_btnClose = UIUtils.GetChild<AorButton>(objWindow, "Btn_Close");
            m_btnClose.onClick.AddListener(OnBtnCloseClick);

            m_btnBuy = UIUtils.GetChild<AorButton>(objWindow, "Btn_Buy");
            m_btnBuy.onClick.AddListener(OnBtnBuyClick);
            m_txtBuyNum = UIUtils.GetChild<Text>(m_btnBuy.gameObject, "Txt_Num");

            m_btnLeft = UIUtils.GetChild<AorButton>(objWindow, "Btn_Left");
            m_btnLeft.onClick.AddListener(OnBtnLeftClick);
            m_btnRight = UIUtils.GetChild<AorButton>(objWindow, "Btn_Right");
            m_btnRight.onClick.AddListener(OnBtnRightClick);

            m_imgGift = UIUtils.GetChild<AorRawImage>(objWindow.gameObject, "ImgBg/Img_Bg");

            m_txtGold = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Num");
            m_txtValue = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Value");
            m_txtMaxBuyTimes = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Limit");
            m_txtTime = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Time");
            m_txtGiftDesc = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_GiftDesc");
            m_objGrid = UIUtils.GetChild(objWindow, "Item/ScrollRect/Grid");

            m_imgRole = UIUtils.GetChild<AorImage>(objWindow, "Img_Role");
            m_imgRole.LoadImage("TextureTest/NPC/EveryDayRecharge_role_RGB", "EveryDayRecharge_role_RGB", null, "TextureTest/NPC/EveryDayRecharge_role_Mat");

            m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();

            // The header texts render at once. The award grid and price wait for the BagItem
            // prefab loaded below. An empty list closes the window right here.
            RefreshInfo();

            InitLoadBagItem();
            InitLoadObjTecentCoin();
        }

        private void InitLoadBagItem()
        {
            AorLoadObj("CommRes/Common/Items/BagItem", (obj) =>
            {
                // If the window was destroyed first or the load failed, nothing is set up, so
                // there is no timer and no buy-success handling.
                if (this == null || null == obj)
                {
                    return;
                }
                m_objItemPref = obj as GameObject;
                Main.Inst.GlobalEvent.AddEvent(eName.BuyLimitTimeGiftSucceed, OnReceiveBuySucceed);
                RefreshAward();
                TimerManager.AddTimer(1f, OnTimer);
            });
        }

        private void InitLoadObjTecentCoin()
        {
            // The coin prefab path matches the help gift window. The buy label font is 38 with
            // coin prices and 40 otherwise.
            if (Main.Inst.IsOpenRecharge() && Main.Inst.IsShowTecentCoin)
            {
                m_txtBuyNum.fontSize = 38;
                ResourceTool.CreatObj("CommRes/Common/TecentCoin", (GameObject obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    //// 防止出现 没有关闭但是已经销毁的问题;
                    if (this == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(transform, false);
                    m_objTecentCoin = obj;

                    m_objTecentCoin.SetActive(false);

                    Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
                    SDKHandler.inst.SendSDKMsg("selectMoney");
                    UpdateTecentInfo();
                });
            }
            else
            {
                m_txtBuyNum.fontSize = 40;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(OnTimer);
            if (Main.Inst.IsOpenRecharge() && Main.Inst.IsShowTecentCoin)
            {
                Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
            }
            Main.Inst.GlobalEvent.RemoveEvent(eName.BuyLimitTimeGiftSucceed, OnReceiveBuySucceed);
        }

        private void OnReceiveBuySucceed(params object[] args)
        {
            m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
            RefreshAll();
        }

        private void RefreshAll()
        {
            RefreshInfo();
            RefreshAward();
        }

        private void RefreshInfo()
        {
            // No packs left to show, so the window closes and the remaining fields keep their old
            // values.
            if (m_nAllDatas.Count == 0)
            {
                OnBtnCloseClick();
                return;
            }
            // An index past the end is pulled back to the last pack. For example, index 5 with 3
            // packs becomes 2.
            if (m_nAllDatas.Count > m_nCurIndex)
            {
                m_nCurData = m_nAllDatas[m_nCurIndex];
            }
            else
            {
                m_nCurIndex = m_nAllDatas.Count - 1;
                m_nCurData = m_nAllDatas[m_nCurIndex];
            }
            // The left button shows on every pack except the first, and the right button on every
            // pack except the last.
            m_btnLeft.gameObject.SetActive(m_nCurIndex != 0);
            m_btnRight.gameObject.SetActive(m_nCurIndex < m_nAllDatas.Count - 1);
            m_imgGift.LoadImage(m_nCurData.ImgPath);
            m_txtGold.text = m_nCurData.Good.Rate;
            m_txtValue.text = m_nCurData.Value.ToString();
            // Shows purchases left, from MaxTime minus CurTime. For example, 3 and 1 show 2.
            m_txtMaxBuyTimes.text = (m_nCurData.MaxTime - m_nCurData.CurTime).ToString();
            long mTime = m_nCurData.EndTime - TimeKit.GetNowUnixTime();
            m_txtTime.text = string.Format("{0}{1}", TimeUtils.GetTimeChineseDesc(mTime), Lang.get("ActivityModel_2"));
            m_txtGiftDesc.gameObject.SetActive(m_nCurData.IsShowSociatyGift());
        }

        private void RefreshAward()
        {
            // Before the prefab loads, or while no pack is selected, the grid and price are left
            // untouched.
            if (null == m_objItemPref || null == m_nCurData)
            {
                return;
            }
            List<AwardData> awards = m_nCurData.AwardList;
            int i;
            // Cells are pooled in m_kAwards. New ones are created only when there are more awards
            // than cells, and extra cells are hidden. For example, 5 cells with 3 awards hide
            // cells 3 and 4.
            for (i = 0; i < awards.Count; i++)
            {
                if (m_kAwards.Count <= i)
                {
                    GameObject objEquip = UIUtils.AddChild(m_objItemPref, m_objGrid.transform);
                    ItemPref mItemPref = objEquip.GetComponent<ItemPref>();
                    m_kAwards.Add(mItemPref);
                }
                m_kAwards[i].gameObject.SetActive(true);
                m_kAwards[i].SetData(awards[i]);
                m_kAwards[i].ShowName(false);
            }
            for (i = awards.Count; i < m_kAwards.Count; i++)
            {
                m_kAwards[i].gameObject.SetActive(false);
            }


            // Without coins, Amount is shown as-is after the ¥ sign. With coins it is parsed and
            // multiplied by 10, so "30" shows 300.
            if (!Main.Inst.IsShowTecentCoin)
            {
                m_txtBuyNum.text = string.Format("¥{0}", m_nCurData.Good.Amount);
            }
            else
            {
                var priceTc = StringUtils.Str2Float(m_nCurData.Good.Amount) * 10;
                this.m_txtBuyNum.text = Lang.get("Recharge_TecentCoin_2", priceTc);
            }
        }

        void UpdateTecentInfo()
        {
            m_objTecentCoin.SetActive(true);
            m_btnTecentCoin = UIUtils.GetChild<AorButton>(gameObject, "TecentCoin/RechargeBtn");
            m_btnTecentCoin.onClick.AddListener(() =>
            {
                SDKHandler.inst.SendSDKMsg("buyTencent");
            });
            m_txtTecentCoin = UIUtils.GetChild<Text>(gameObject, "TecentCoin/Txt_Coin");
            m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", PlayerModel.Inst.GetTecentCoin());
            m_rectTecentCoin = UIUtils.GetChild(gameObject, "TecentCoin/Img_Coin").GetComponent<RectTransform>();
            // The coin background width is set a frame later to the text width plus 40, keeping
            // its height.
            GameUtils.DelayFrameExcute(1, () =>
            {
                m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
            });
        }

        void OnGetTencentQSuccess(params object[] args)
        {
            // Replies that are null or empty are ignored. Otherwise the first argument is cast to
            // string.
            if (args == null || args != null && args.Length == 0)
            {
                return;
            }
            string number = (string)args[0];
            m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", number);
            GameUtils.DelayFrameExcute(1, () =>
            {
                m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
            });
        }


        void OnBtnCloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LimitTimeGiftView);
        }

        /// <summary>
        /// Buys the pack on screen with no gray-button or free-price check. In coin mode the
        /// balance must cover Amount times 10 first.
        /// </summary>
        void OnBtnBuyClick()
        {
            if (!Main.Inst.IsShowTecentCoin)
            {
                LimitTimeGiftModel.Instance.SendBuyItem(m_nCurData);
            }
            else
            {
                if (PlayerModel.Inst.GetTecentCoin() >= StringUtils.Str2Float(m_nCurData.Good.Amount) * 10)
                {
                    LimitTimeGiftModel.Instance.SendBuyItem(m_nCurData);
                }
                else
                {
                    // When the balance is too low, confirming asks the SDK to open a top-up.
                    PopViewManager.Instance.ShowConfirmView(Lang.get("Recharge_TecentNotEnough"), "", "", (arg) =>
                    {
                        SDKHandler.inst.SendSDKMsg("buyTencent");
                    }, null, 0, null);
                }
            }
            
        }

        void OnBtnLeftClick()
        {
            // The list is reloaded and the current pack is found again by reference, because its
            // position may have moved. If the pack is gone, IndexOf gives -1, and the step left
            // is kept at 0 or above.
            m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
            m_nCurIndex = m_nAllDatas.IndexOf(m_nCurData);
            m_nCurIndex = Math.Max(0, m_nCurIndex - 1);
            RefreshAll();
        }

        /// <summary>
        /// The current pack is found again in the reloaded list and the index is moved one step
        /// right. A missing pack gives -1 and moves to 0. Stepping past the last pack gives Count,
        /// which RefreshInfo clamps back to Count - 1.
        /// </summary>
        void OnBtnRightClick()
        {
            m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
            m_nCurIndex = m_nAllDatas.IndexOf(m_nCurData);
            m_nCurIndex++;
            RefreshAll();
        }

        /// <summary>
        /// Does nothing while no pack is selected, so before the first RefreshInfo or after an
        /// expiry that closed the window.
        /// </summary>
        void OnTimer()
        {
            if (m_nCurData != null)
            {
                long mTime = m_nCurData.EndTime - TimeKit.GetNowUnixTime();
                if (mTime > 0)
                {
                    m_txtTime.text = string.Format("{0}{1}", TimeUtils.GetTimeChineseDesc(mTime), Lang.get("ActivityModel_2"));
                }
                else
                {
                    Log.Warning("The ActivityData End!");
                    m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
                    // Clearing the selection lets RefreshAward skip if RefreshInfo closes on an
                    // empty list. Otherwise RefreshInfo picks the pack at the old index, clamped
                    // to the new length.
                    m_nCurData = null;
                    RefreshAll();
                }
            }
        }
    }
}
