/*
 * Shows limited-time gift packs one page at a time, with left/right paging, an award grid, an
 * end-time countdown and a buy button. OnStart finds the child widgets, takes the gift list from
 * LimitTimeGiftModel, registers global and SDK events and fills the first page. It then loads the
 * optional coin panel and the award item prefab asynchronously; the one-second timer starts only
 * once the prefab arrives. The handlers share m_nAllDatas, m_nCurIndex, m_nCurData,
 * m_nCacheBuyActivityID and m_nLibaoData. A buy click stores the activity id and sends the
 * request; on SDK pay success a purchase record is added and CheckShowTime turns the buy button
 * into a grey countdown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;
using HonorCore;
using HonorCore.Time;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    class LimitTimeGiftView : AorWindowBase
    {
        private AorButton           m_btnClose;

        private AorButton           m_btnBuy;
        private Text                m_txtBuyNum;

        private AorButton           m_btnLeft;
        private AorButton           m_btnRight;

        private AorImage            m_imgRole;

        private AorRawImage         m_imgGift;
        private Text                m_txtGold;
        private Text                m_txtValue;
        private Text                m_txtMaxBuyTimes;
        private Text                m_txtTime;
        private Text                m_txtGiftDesc;

        private GameObject          m_objItemPref;
        private GameObject          m_objGrid;

        /// <summary>
        /// Pool of award item components reused across pages. It grows to the largest award count
        /// shown so far, and unused entries are hidden rather than destroyed.
        /// </summary>
        private List<ItemPref>      m_kAwards = new List<ItemPref>();

        //-----------------------------【充值金额-犀角对话框】------------------------
        private GameObject          m_objTecentCoin;
        private AorButton           m_btnTecentCoin;
        private RectTransform       m_rectTecentCoin;   //不知道为什么，设置父物体自动适应大小失效，所以强行设置
        private Text                m_txtTecentCoin;

        protected override void OnStart()
        {
            base.OnStart();

            GameObject _objTop = UIUtils.GetChild(gameObject, "Window#", true);
            m_btnClose    = UIUtils.GetChild<AorButton>(_objTop, "Btn_Close", true);
            m_btnClose.onClick.AddListener(OnBtnCloseClick);

            m_btnBuy      = UIUtils.GetChild<AorButton>(_objTop, "Btn_Buy", true);
            m_btnBuy.onClick.AddListener(OnBtnBuyClick);
            m_txtBuyNum   = UIUtils.GetChild<Text>(_objTop, "Txt_Num", true);

            m_btnLeft      = UIUtils.GetChild<AorButton>(_objTop, "Btn_Left", true);
            m_btnLeft.onClick.AddListener(OnBtnLeftClick);

            m_btnRight     = UIUtils.GetChild<AorButton>(_objTop, "Btn_Right", true);
            m_btnRight.onClick.AddListener(OnBtnRightClick);

            // The gift texts below are looked up under this image, so their paths are relative to
            // "ImgBg/Img_Bg".
            m_imgGift     = UIUtils.GetChild<AorRawImage>(_objTop.gameObject, "ImgBg/Img_Bg", true);
            m_txtGold     = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Num", true);
            m_txtValue    = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Value", true);
            m_txtMaxBuyTimes  = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Limit", true);
            m_txtTime         = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Time", true);
            m_txtGiftDesc     = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_GiftDesc", true);

            m_objGrid     = UIUtils.GetChild(_objTop, "Item/ScrollRect/Grid", true);

            m_imgRole     = UIUtils.GetChild<AorImage>(_objTop, "Img_Role", true);
            m_imgRole.LoadImage("TextureTest/NPC/EveryDayRecharge_role_RGB", "EveryDayRecharge_role_RGB", null, "TextureTest/NPC/EveryDayRecharge_role_Mat");

            // Must be filled before RefreshInfo, which reads it. An empty list makes RefreshInfo
            // close the window at once.
            m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
        
            OnAddEvent();
            // RefreshInfo runs before the prefab load so the page text shows immediately. The
            // award grid stays empty until InitLoadBagItem's callback calls RefreshAward.
            RefreshInfo();
            InitLoadTecentCoin();
            InitLoadBagItem();
        }

        private void OnAddEvent()
        {
            Main.Inst.GlobalEvent.AddEvent(eName.BuyLimitTimeGiftSucceed, OnReceiveBuySucceed);
            Main.Inst.GlobalEvent.AddEvent(eName.RechargeCDFinish, OnReceiveColdDownFinish);
            AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);
            AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_failed, ChenkGouMaiField);
        }

        /// <summary>
        /// Gift entries in model order. They are re-read from the model on buy success, paging and
        /// expiry, so the index always refers to the latest list.
        /// </summary>
        private List<LimitTimeGiftDataBase> m_nAllDatas = new List<LimitTimeGiftDataBase>();

        private void InitLoadBagItem()
        {
            AorLoadObj("CommRes/Common/Items/BagItem", (UnityEngine.Object obj) =>
                {
                    // Unity's overloaded equality makes a destroyed window compare equal to null,
                    // so the callback does nothing if the window closed before the load finished.
                    if (null == this || null == obj)
                        return;

                    m_objItemPref = obj as GameObject;

                    RefreshAward();

                    // The timer starts only after the prefab exists, because OnTimer can reach
                    // RefreshAward, which instantiates that prefab.
                    TimerManager.AddTimer(1.0f, OnTimer);
                });
        }

        private void InitLoadTecentCoin()
        {
            // The same two conditions guard the listener removal in OnDestroy. They also choose
            // the buy label's font size: 38 with the coin panel, 40 without.
            if (Main.Inst.IsOpenRecharge(false) &&
                Main.Inst.IsShowTecentCoin)
            {
                m_txtBuyNum.fontSize = 38;

                ResourceTool.CreatObj("CommRes/Common/TecentCoin", (GameObject obj) =>
                    {
                        if(null == obj)
                            return;

                        // If the window is already gone, the loaded object is destroyed so that
                        // nothing is left without an owner.
                        if (null == this)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }

                        // Passing false keeps the prefab's local layout instead of its world
                        // position.
                        obj.transform.SetParent(transform, false);

                        m_objTecentCoin = obj;
                        m_objTecentCoin.SetActive(false);

                        // Registered only once the panel exists, because the handler writes into
                        // the panel's text and rect.
                        Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);

                        SDKHandler.inst.SendSDKMsg("selectMoney");

                        // The panel first shows the PlayerModel balance. GetTencentQSuccess later
                        // replaces it with the string it delivers.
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

            // Removing the timer is harmless even when the prefab never loaded and the timer was
            // never added.
            TimerManager.RemoveTimer(OnTimer);
            if (Main.Inst.IsOpenRecharge(false) &&
                Main.Inst.IsShowTecentCoin)
            {
                Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
            }

            Main.Inst.GlobalEvent.RemoveEvent(eName.BuyLimitTimeGiftSucceed, OnReceiveBuySucceed);
            Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeCDFinish, OnReceiveColdDownFinish);
            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);
            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.pay_failed, ChenkGouMaiField);
        }

        private void OnReceiveBuySucceed(params object[] args)
        {
            // Re-fetched because a purchase can change the list. RefreshInfo clamps the index if
            // the list got shorter.
            m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
            RefreshAll();
        }

        private void OnReceiveColdDownFinish(params object[] args)
        {
            RefreshAll();
        }

        private void RefreshAll()
        {
            RefreshInfo();
            // The check matters after OnTimer has cleared the current gift and the re-fetched list
            // is empty. RefreshInfo then closes the window and leaves nothing to draw.
            if (m_nCurData == null)
                return;
            RefreshAward();
            CheckShowTime();
        }

        private int m_nCurIndex = 0;
        private LimitTimeGiftDataBase m_nCurData;
        /// <summary>
        /// Picks the entry at m_nCurIndex and clamps an index past the end to the last entry. For
        /// example, with 3 entries and index 5 it shows entry 2. The left arrow hides at index 0
        /// and the right arrow hides on the last entry.
        /// </summary>
        private void RefreshInfo()
        {
            if (m_nAllDatas.Count == 0)
            {
                OnBtnCloseClick();
                return;
            }

            if (m_nAllDatas.Count > m_nCurIndex)
            {
                m_nCurData = m_nAllDatas[m_nCurIndex];
            }
            else
            {
                m_nCurIndex = m_nAllDatas.Count - 1;
                m_nCurData = m_nAllDatas[m_nCurIndex];
            }

            m_btnLeft.gameObject.SetActive(m_nCurIndex != 0);
            m_btnRight.gameObject.SetActive(m_nCurIndex < m_nAllDatas.Count - 1);

            m_imgGift.LoadImage(m_nCurData.ImgPath);
            m_txtGold.text = m_nCurData.Good.Rate;
            m_txtValue.text = m_nCurData.Value.ToString();
            // Remaining purchases, e.g. MaxTime 5 and CurTime 2 show 3.
            m_txtMaxBuyTimes.text = (m_nCurData.MaxTime - m_nCurData.CurTime).ToString();
            // Seconds left until the gift ends. OnTimer rewrites this text every second.
            long _nShowTimeLen = m_nCurData.EndTime - TimeKit.GetNowUnixTime();
            m_txtTime.text = string.Format("{0}{1}", TimeUtils.GetTimeChineseDesc(_nShowTimeLen), Lang.get("ActivityModel_2"));

            m_txtGiftDesc.gameObject.SetActive(m_nCurData.IsShowSociatyGift());

            // The button is un-greyed unless this page is the last bought activity and a
            // LimitLiBao record still exists for it. In that case the grey countdown state set by
            // actiondes stays.
            if (m_nCacheBuyActivityID != m_nCurData.ActivityId.ToString())
            {
                m_btnBuy.SetGray(false);
            }
            else
            {
                if (!RechargeModel.Instance.IsExistLimitcuLiBaoData(RechargeType.LimitLiBao, m_nCacheBuyActivityID))
                {
                    m_btnBuy.SetGray(false);
                }
            }
        }

        /// <summary>
        /// Instantiates items lazily. For example, 4 awards with a pool of 2 creates 2 more items;
        /// a later page with 3 awards hides the 4th.
        /// </summary>
        private void RefreshAward()
        {
            List<AwardData> _nAwardList = m_nCurData.AwardList;
            for (int i = 0; i < _nAwardList.Count; ++i)
            {
                if (m_kAwards.Count <= i)
                {
                    GameObject _objItem = UIUtils.AddChild(m_objItemPref, m_objGrid.transform, true);
                    ItemPref _nItem = _objItem.GetComponent<ItemPref>();

                    m_kAwards.Add(_nItem);
                }

                m_kAwards[i].gameObject.SetActive(true);
                m_kAwards[i].SetData(_nAwardList[i], true, false);
                m_kAwards[i].ShowName(false, false, null);
            }

            for (int i = _nAwardList.Count; i < m_kAwards.Count; ++i)
            {
                m_kAwards[i].gameObject.SetActive(false);
            }

            if (Main.Inst.IsShowTecentCoin)
            {
                // The Amount string is parsed to float and multiplied by 10, so "6" is shown as
                // 60.
                float _nPayAmount = StringUtils.Str2Float(m_nCurData.Good.Amount) * 10;
                m_txtBuyNum.text = Lang.get("Recharge_TecentCoin_2", _nPayAmount);
            }
            else
            {
                m_txtBuyNum.text = Lang.get("Recharge_Unit_Simple", m_nCurData.Good.Amount);
            }
        }

        private void UpdateTecentInfo()
        {
            // All lookups start at the window root, because the panel was parented to this window
            // under the name "TecentCoin".
            m_objTecentCoin.SetActive(true);

            m_btnTecentCoin = UIUtils.GetChild<AorButton>(gameObject, "TecentCoin/RechargeBtn", true);
            m_btnTecentCoin.onClick.AddListener(() =>
                {
                    SDKHandler.inst.SendSDKMsg("buyTencent");
                });

            m_txtTecentCoin = UIUtils.GetChild<Text>(gameObject, "TecentCoin/Txt_Coin", true);
            m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", PlayerModel.Inst.GetTecentCoin());

            m_rectTecentCoin = UIUtils.GetChild(gameObject, "TecentCoin/Img_Coin", true).GetComponent<RectTransform>();
            // Deferred one frame. The coin background then becomes the text width plus 40, with
            // its height unchanged.
            GameUtils.DelayFrameExcute(1, () =>
                {
                    m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
                });
        }

        private LimitcuLiBao m_nLibaoData;
        /// <summary>
        /// Runs on every refresh and every timer tick, so the countdown label updates each second.
        /// A record for the current activity whose isSuccessForLimit is false and whose _Time is
        /// still in the future turns the buy button into a countdown.
        /// </summary>
        private void CheckShowTime()
        {
            if (RechargeModel.Instance.IsExistLimitcuLiBaoData(RechargeType.LimitLiBao, m_nCurData.ActivityId.ToString()))
            {
                m_nLibaoData = RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.LimitLiBao, m_nCurData.ActivityId.ToString());
            }
            else
            {
                m_nLibaoData = null;

				// With no record left for the activity last bought, the buy label goes back to the
				// price, in the same format RefreshAward uses.
				if (m_nCacheBuyActivityID == m_nCurData.ActivityId.ToString())
				{
					if (!Main.Inst.IsShowTecentCoin)
					{
						m_txtBuyNum.text = Lang.get("Recharge_Unit_Simple", m_nCurData.Good.Amount);
					}
					else
					{
						float _nPayAmount = StringUtils.Str2Float(m_nCurData.Good.Amount) * 10;
						m_txtBuyNum.text = Lang.get("Recharge_TecentCoin_2", _nPayAmount);
					}
				}
            }

			if (m_nLibaoData != null && !m_nLibaoData.isSuccessForLimit)
			{
				if (m_nLibaoData._Time - TimeKit.GetNowUnixTime() > 0)
				{
					actiondes();
				}
			}
        }


		private string m_nCacheBuyActivityID;
        private void actiondesR()
        {
            RefreshAll();
            m_btnBuy.SetGray(false);
        }
        /// <summary>
        /// Shows _Time minus now as hours, minutes and seconds. The grey state makes OnBtnBuyClick
        /// show a tip instead of buying.
        /// </summary>
        private void actiondes()
        {
            m_txtBuyNum.text = TimeUtils.ConvertSecondSTo_h_m_s(m_nLibaoData._Time - TimeKit.GetNowUnixTime());
            m_btnBuy.SetGray(true);
        }

        private void ChenkGouMaiField(params object[] args)
        {
        }

        /// <summary>
        /// The record is built for the cached purchase id, not for the page now on screen. It is
        /// added to RechargeModel only if none exists for that id, and then CheckShowTime
        /// re-evaluates the current page.
        /// </summary>
        private void ChenkGouMaiSuccesed(params object[] args)
        {
            m_nLibaoData = new LimitcuLiBao(RechargeType.LimitLiBao, m_nCacheBuyActivityID);
            m_nLibaoData.ChenkPay_Succesed();
            if (RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.LimitLiBao, m_nCacheBuyActivityID) == null)
            {
                RechargeModel.Instance.AddLimitcuLibaoData(m_nLibaoData);
            }
            CheckShowTime();
        }

        void OnGetTencentQSuccess(params object[] args)
        {
            // Expects args[0] to be the new balance as a string.
            if (null == args || (null != args && 0 == args.Length))
                return;

            string _strValue = (string)args[0];

            m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", _strValue);
            GameUtils.DelayFrameExcute(1, () =>
                {
                    m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
                });
        }

        private void OnBtnCloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LimitTimeGiftView, null);
        }
        private void OnBtnBuyClick()
        {
            // A grey button means a purchase countdown is running, so only an information popup is
            // shown.
            if (m_btnBuy.IsGray)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Recharge_Tip_8"), Lang.get("Common_Title"),"",Lang.get("Common_Sure"));
                return;
            }

            if (!Main.Inst.IsShowTecentCoin)
            {
                m_nCacheBuyActivityID = m_nCurData.ActivityId.ToString();
                LimitTimeGiftModel.Instance.SendBuyItem(m_nCurData);
            }
            else if (PlayerModel.Inst.GetTecentCoin() >= StringUtils.Str2Float(m_nCurData.Good.Amount) * 10)
            {
                m_nCacheBuyActivityID = m_nCurData.ActivityId.ToString();
                LimitTimeGiftModel.Instance.SendBuyItem(m_nCurData);
            }
            else
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Recharge_TecentNotEnough"), "", "", (object[] arg) =>
                    {
                        SDKHandler.inst.SendSDKMsg("buyTencent");
                    });
            }
        }

        private void OnBtnLeftClick()
        {
            // The list is re-fetched and the current entry's position found again, so paging
            // follows any change to the list. If the entry is gone, IndexOf gives -1, and Math.Max
            // turns -1 - 1 into 0.
            m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
            m_nCurIndex = m_nAllDatas.IndexOf(m_nCurData);

            m_nCurIndex = Math.Max(m_nCurIndex - 1, 0);
            RefreshAll();
        }
        private void OnBtnRightClick()
        {
            m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
            // A missing entry gives -1, so the increment lands on 0. Stepping past the end is
            // clamped by RefreshInfo.
            m_nCurIndex = m_nAllDatas.IndexOf(m_nCurData);

            m_nCurIndex ++;
            RefreshAll();
        }

        private void OnTimer()
        {
            // Called every second once the prefab has loaded.
            if (m_nCurData != null)
            {
                long _nTimeLen = m_nCurData.EndTime - TimeKit.GetNowUnixTime();
                if (_nTimeLen > 0)
                {
                    m_txtTime.text = string.Format("{0}{1}", TimeUtils.GetTimeChineseDesc(_nTimeLen), Lang.get("ActivityModel_2"));
                    
                }
                else
                {
                    Log.Warning("The ActivityData End!");
                    // On expiry the list is re-read and the current gift cleared. RefreshInfo then
                    // shows whatever sits at the same index, clamped, or closes the window if the
                    // list is empty.
                    m_nAllDatas = LimitTimeGiftModel.Instance.GetCurNeedShowDatas();
                    m_nCurData = null;
                    RefreshAll();
                }

                // m_nCurData can still be null here when the re-fetched list came back empty, so
                // CheckShowTime is skipped.
                if (m_nCurData != null)
                    CheckShowTime();
            }
        }

    }
}
