/*
 * Shows one limited-time help gift pack: its award list, price, purchase cap, remaining time and a
 * buy button, plus an optional coin-balance panel. OnStart binds the widgets, then either renders
 * at once or, in coin mode, waits for the TecentCoin prefab to load before it renders, starts the
 * one-second timer and subscribes to global events. RefreshPanel draws everything from
 * LimitTimeGiftHelpModel.Instance. OnTimer updates the countdown on each tick and then calls
 * CheckShowTime. OnBtnBuyClick sends either a free claim or a purchase. The field
 * m_nCacheBuyActivityID links a buy click to the later payment callback and to the checks that
 * gray the button.
 */
using System;
using System.Collections.Generic;

using HonorCore;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Time;


using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;


namespace GameLib
{
    class LimitTimeHelpGiftView : AorWindowBase
    {
        AorButton m_btnClose;
        AorButton m_btnBuy;
        Text m_txtBuyNum;
        AorImage m_imgRole;
        AorRawImage m_imgGift;
        Text m_txtGold;
        Text m_txtValue;
        Text m_txtMaxBuyTimes;
        Text m_txtTime;
        Text m_txtGiftDesc;

        GameObject m_objTecentCoin;
        AorButton m_btnTecentCoin;
        RectTransform m_rectTecentCoin;
        Text m_txtTecentCoin;
        List<ItemPref> m_kAwards = new List<ItemPref>();
        GameObject m_objGrid;
        MyScrollList m_MyScrollList;
        LimitcuLiBao m_nLibaoData;

        /// <summary>
        /// Every widget lookup must finish before the first RefreshPanel call, because that method
        /// writes into all of them.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            GameObject objWindow = UIUtils.GetChild(gameObject, "Window#");

            m_btnClose = UIUtils.GetChild<AorButton>(objWindow, "Btn_Close");
            m_btnClose.onClick.AddListener(OnBtnCloseClick);

            m_btnBuy = UIUtils.GetChild<AorButton>(objWindow, "Btn_Buy");
            m_btnBuy.onClick.AddListener(OnBtnBuyClick);
            m_txtBuyNum = UIUtils.GetChild<Text>(m_btnBuy.gameObject, "Txt_Num");
            m_imgGift = UIUtils.GetChild<AorRawImage>(objWindow.gameObject, "ImgBg/Img_Bg");
            m_txtGold = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Num");
            m_txtValue = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Value");
            m_txtMaxBuyTimes = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Limit");
            m_txtTime = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_Time");
            m_txtGiftDesc = UIUtils.GetChild<Text>(m_imgGift.gameObject, "Txt_GiftDesc");
            m_objGrid = UIUtils.GetChild(objWindow, "Item/ScrollRect/Grid");
            m_imgRole = UIUtils.GetChild<AorImage>(objWindow, "ImgBg/Img_Role");
            m_imgRole.LoadImage("TextureTest/NPC/Npc_JoinSociatyAwardNew_RGB", "Npc_JoinSociatyAwardNew_RGB", null, "TextureTest/NPC/Npc_JoinSociatyAwardNew_Mat");
            m_MyScrollList = UIUtils.GetChild<MyScrollList>(objWindow, "Item/ScrollRect");

            // In coin mode, rendering, the timer and every event subscription wait inside the load
            // callback. If the prefab load returns null, none of them happen and the window keeps
            // its prefab defaults.
            if (Main.Inst.IsOpenRecharge() && Main.Inst.IsShowTecentCoin)
            {
                // The buy label uses font size 38 when a coin price is shown and 40 otherwise.
                // RefreshPanel repeats the same choice on every redraw.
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

                    // The balance handler is subscribed before the SDK request goes out, so a
                    // reply raised through this event is handled.
                    Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
                    SDKHandler.inst.SendSDKMsg("selectMoney");
                    // UpdateTecentInfo needs m_objTecentCoin to be parented under this window,
                    // because it looks up its children through gameObject.
                    UpdateTecentInfo();

                    RefreshPanel();
                    TimerManager.AddTimer(1f, OnTimer);

                    Main.Inst.GlobalEvent.AddEvent(eName.BuyLimitTimeHelpGiftSucceed, RefreshPanel);
                    AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);
                    AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_failed, ChenkGouMaiField);

                    Main.Inst.GlobalEvent.AddEvent(eName.RechargeCDFinish, OnReceiveColdDownFinish);



                });
            }
            else
            {
                m_txtBuyNum.fontSize = 40;

                RefreshPanel();
                TimerManager.AddTimer(1f, OnTimer);

                Main.Inst.GlobalEvent.AddEvent(eName.BuyLimitTimeHelpGiftSucceed, RefreshPanel);
                AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);
                AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_failed, ChenkGouMaiField);

                Main.Inst.GlobalEvent.AddEvent(eName.RechargeCDFinish, OnReceiveColdDownFinish);
            }
        }


        /// <summary>
        /// Runs on each timer tick. It loads the LimitLiBaoYuanZhu pack record for the current
        /// ActivityID, or clears it. It then decides whether the buy label shows the price or a
        /// countdown.
        /// </summary>
        private void CheckShowTime()
        {
            if (RechargeModel.Instance.IsExistLimitcuLiBaoData(RechargeType.LimitLiBaoYuanZhu,
                                                              LimitTimeGiftHelpModel.Instance.ActivityID))
            {
                this.m_nLibaoData = RechargeModel.Instance
                                                 .GetLimitcuLiBaoData(RechargeType.LimitLiBaoYuanZhu,
                                                                      LimitTimeGiftHelpModel.Instance.ActivityID);
            }
            else
            {
                this.m_nLibaoData = null;

                // A purchase was sent for this activity but no pack record exists, so the price
                // label is redrawn. This overwrites any countdown text that actiondes left there.
                if (this.m_nCacheBuyActivityID == LimitTimeGiftHelpModel.Instance.ActivityID)
                {
                    float mPrice;
                    // When there is no Good, the price comes from Data.NeenMoney. Otherwise
                    // Good.Amount is parsed as a float, the same way RefreshPanel does it.
                    if (LimitTimeGiftHelpModel.Instance.Good == null)
                    {
                        mPrice = LimitTimeGiftHelpModel.Instance.Data.NeenMoney;
                    }
                    else
                    {
                        mPrice = StringUtils.Str2Float(LimitTimeGiftHelpModel.Instance.Good.Amount);
                    }




                    if (!Main.Inst.IsShowTecentCoin)
                    {
                        if (mPrice == 0)
                        {
                            this.m_txtBuyNum.text = Lang.get("Common_Free");
                        }
                        else
                        {
                            this.m_txtBuyNum.text = Lang.get("Recharge_Unit_Simple", mPrice);
                        }
                    }
                    else
                    {
                        // Coin prices are the pack price times 10. For example, an Amount of "6"
                        // is shown as 60.
                        var priceTc = mPrice * 10;
                        this.m_txtBuyNum.text = Lang.get("Recharge_TecentCoin_2", priceTc);
                    }
                }
            }



            // No countdown is shown when there is no record or the record has isSuccessForLimit
            // set. Otherwise a positive _Time switches the button to countdown mode.
            if (this.m_nLibaoData == null || this.m_nLibaoData.isSuccessForLimit)
            {
                return;
            }

            if (this.m_nLibaoData._Time > 0)
            {
                actiondes();
            }
        }

        private void actiondesR()
        {
            RefreshPanel();

            this.m_btnBuy.SetGray(false);
        }
        private void actiondes()
        {
            // _Time is compared with the current Unix time, and the difference in seconds is
            // formatted as h/m/s. For example, _Time 1000 at now 940 gives 60 seconds. The button
            // is grayed while the countdown shows.
            this.m_txtBuyNum.text = TimeUtils.ConvertSecondSTo_h_m_s(this.m_nLibaoData._Time - TimeKit.GetNowUnixTime());

            this.m_btnBuy.SetGray(true);
        }


        private void ChenkGouMaiField(params object[] args)
        {
        }

        /// <summary>
        /// Holds the ActivityID of the last purchase sent from this window, and is null until one
        /// is sent. CheckShowTime, RefreshPanel and ChenkGouMaiSuccesed compare it with the current
        /// activity or use it.
        /// </summary>
        private string m_nCacheBuyActivityID;

        /// <summary>
        /// Builds a new pack record for the cached activity and calls ChenkPay_Succesed on it. The
        /// record is stored in the field, and it is passed to RechargeModel only when
        /// IsExistLimitcuLiBaoData already reports a record for that ID.
        /// </summary>
        private void ChenkGouMaiSuccesed(params object[] args)
        {
            this.m_nLibaoData = new LimitcuLiBao(RechargeType.LimitLiBaoYuanZhu, m_nCacheBuyActivityID);
            this.m_nLibaoData.ChenkPay_Succesed();



            if (RechargeModel.Instance.IsExistLimitcuLiBaoData(RechargeType.LimitLiBaoYuanZhu, m_nCacheBuyActivityID))
            {
                RechargeModel.Instance.AddLimitcuLibaoData(this.m_nLibaoData);
            }

        }

        /// <summary>
        /// Unsubscribes the handlers that OnStart may add. The balance handler is removed under the
        /// same flag test that was used to add it. The other removals run whether or not the coin
        /// prefab ever loaded.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(OnTimer);
            if (Main.Inst.IsOpenRecharge() && Main.Inst.IsShowTecentCoin)
            {
                Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
            }
            Main.Inst.GlobalEvent.RemoveEvent(eName.BuyLimitTimeHelpGiftSucceed, RefreshPanel);
            Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeCDFinish, OnReceiveColdDownFinish);

            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);
            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.pay_failed, ChenkGouMaiField);

        }

        private void OnReceiveColdDownFinish(params object[] args)
        {
            RefreshPanel();
        }

        /// <summary>
        /// Takes params so it can serve both as a global event handler and as the net callback for
        /// a free claim.
        /// </summary>
        private void RefreshPanel(params object[] args)
        {
            // When the activity is no longer open, a short tip is shown and the window closes, so
            // nothing below runs.
            if (!LimitTimeGiftHelpModel.Instance.IsOpen())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("LimitTimeGiftHelpTip"), 0.5f, 0f, false);
                OnBtnCloseClick();
                return;
            }

            // The scroll list is given the award count and a fill callback. Each cell gets the
            // award at its index, with the count shown and the name hidden. Cells come from the
            // BagItem prefab.
            m_MyScrollList.StartUpdataDragInfo(LimitTimeGiftHelpModel.Instance.Data.AwardDataList.Count, (_obj, _selectNum) =>
            {
                var mCell = _obj.GetComponent<ItemPref>();
                mCell.SetData(LimitTimeGiftHelpModel.Instance.Data.AwardDataList[_selectNum]);
                mCell.ShowCount(true);
                mCell.ShowName(false);
            },
            "CommRes/Common/Items/BagItem");
            if (Main.Inst.IsOpenRecharge() && Main.Inst.IsShowTecentCoin)
            {
                m_txtBuyNum.fontSize = 38;
            }
            else
            {
                m_txtBuyNum.fontSize = 40;
            }




            float mPrice;
            if (LimitTimeGiftHelpModel.Instance.Good == null)
            {
                mPrice = LimitTimeGiftHelpModel.Instance.Data.NeenMoney;
            }
            else
            {
                mPrice = StringUtils.Str2Float(LimitTimeGiftHelpModel.Instance.Good.Amount);
            }

            if (!Main.Inst.IsShowTecentCoin)
            {
                if (mPrice == 0)
                {
                    this.m_txtBuyNum.text = Lang.get("Common_Free");
                }
                else
                {
                    this.m_txtBuyNum.text = Lang.get("Recharge_Unit_Simple", mPrice);
                }
            }
            else
            {
                var priceTc = mPrice * 10;
                this.m_txtBuyNum.text = Lang.get("Recharge_TecentCoin_2", priceTc);
            }





            m_imgGift.LoadImage(LimitTimeGiftHelpModel.Instance.Data.TitlePath);
            m_txtGold.text = LimitTimeGiftHelpModel.Instance.Data.EntryTitleNum.ToString();
            m_txtGold.text = LimitTimeGiftHelpModel.Instance.Data.EntryTitleNum.ToString();
            m_txtValue.text = LimitTimeGiftHelpModel.Instance.Data.EntryDescNum.ToString();
            m_txtMaxBuyTimes.text = LimitTimeGiftHelpModel.Instance.Data.MaxBuyNum.ToString();
            // Remaining seconds come from Data.EndTime minus the current Unix time, followed by a
            // localized suffix. OnTimer keeps this text updated each tick.
            long mTime = LimitTimeGiftHelpModel.Instance.Data.EndTime - TimeKit.GetNowUnixTime();
            m_txtTime.text = string.Format("{0}{1}", TimeUtils.GetTimeChineseDesc(mTime), Lang.get("ActivityModel_2"));

            // The button is ungrayed when nothing was bought for this activity, or when
            // RechargeModel has no LimitLiBao record for the cached ID. Otherwise the gray state
            // is left as it was.
            if (m_nCacheBuyActivityID != LimitTimeGiftHelpModel.Instance.ActivityID)
            {
                m_btnBuy.SetGray(false);
            }
            else if (!RechargeModel.Instance.IsExistLimitcuLiBaoData(RechargeType.LimitLiBao, m_nCacheBuyActivityID))
            {
                this.m_btnBuy.SetGray(false);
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
            // The text width is read one frame after the text changes, and the coin background is
            // set to that width plus 40. For example, a 120-wide text gives a 160-wide background.
            // The height is kept.
            GameUtils.DelayFrameExcute(1, () =>
            {
                m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
            });
        }

        void OnGetTencentQSuccess(params object[] args)
        {
            // Replies that are null or empty are ignored.
            if (args == null || args != null && args.Length == 0)
            {
                return;
            }
            // The first argument is cast to string and shown without parsing.
            string number = (string)args[0];
            m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", number);
            GameUtils.DelayFrameExcute(1, () =>
            {
                m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40, m_rectTecentCoin.sizeDelta.y);
            });
        }




        void OnBtnCloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LimitTimeHelpGiftView);
        }

        /// <summary>
        /// A gray button only shows a tip, which blocks repeat purchases while a countdown or
        /// pending state is shown.
        /// </summary>
        void OnBtnBuyClick()
        {
            if (m_btnBuy.IsGray)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Recharge_Tip_8"), Lang.get("Common_Title"), "", Lang.get("Common_Sure"), 0, null);
                return;
            }


            // A price of zero or less is claimed through the net call instead of a payment, and
            // RefreshPanel is called back afterwards.
            if (LimitTimeGiftHelpModel.Instance.NeedMoney() <= 0)
            {
                GameNetBase.getNet<LimitTimeHelpGiftNet>().GetPushGiftActive(LimitTimeGiftHelpModel.Instance.ActivityID, RefreshPanel);
                return;
            }



            if (!Main.Inst.IsShowTecentCoin)
            {
                LimitTimeGiftModel.Instance.SendBuyItem(LimitTimeGiftHelpModel.Instance.Good, LimitTimeGiftHelpModel.Instance.ActivityID);
                // The activity ID is cached each time a purchase is sent, so the payment-success
                // handler and the gray checks can match it.
                this.m_nCacheBuyActivityID = LimitTimeGiftHelpModel.Instance.ActivityID;
            }
            else
            {
                // In coin mode the balance must cover Amount times 10. For example, Amount "6"
                // needs at least 60.
                if (PlayerModel.Inst.GetTecentCoin() >= StringUtils.Str2Float(LimitTimeGiftHelpModel.Instance.Good.Amount) * 10)
                {
                    this.m_nCacheBuyActivityID = LimitTimeGiftHelpModel.Instance.ActivityID;
                    LimitTimeGiftModel.Instance.SendBuyItem(LimitTimeGiftHelpModel.Instance.Good, LimitTimeGiftHelpModel.Instance.ActivityID);
                }
                else
                {
                    // When the balance is too low, confirming the dialog asks the SDK to open a
                    // top-up.
                    PopViewManager.Instance.ShowConfirmView(Lang.get("Recharge_TecentNotEnough"), "", "", (arg) =>
                    {
                        SDKHandler.inst.SendSDKMsg("buyTencent");
                    }, null, 0, null);
                }
            }





        }

        /// <summary>
        /// Registered with a 1f interval in OnStart. It does nothing while the model has no Data.
        /// </summary>
        void OnTimer()
        {
            if (LimitTimeGiftHelpModel.Instance.Data != null)
            {
                long mTime = LimitTimeGiftHelpModel.Instance.Data.EndTime - TimeKit.GetNowUnixTime();
                if (mTime > 0)
                {
                    m_txtTime.text = string.Format("{0}{1}", TimeUtils.GetTimeChineseDesc(mTime), Lang.get("ActivityModel_2"));
                }
                else
                {
                    Log.Warning("The ActivityData End!");
                    RefreshPanel();
                }
                // The countdown state on the buy button is re-checked on each tick, even after the
                // activity has ended.
                CheckShowTime();
            }
        }
    }
}
