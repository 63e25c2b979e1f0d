/*
 * Shows two month-card slots and, when recharge and the coin display are both enabled, a coin
 * balance panel that is loaded at runtime. OnStart builds a SpecCard for each slot, fills it from
 * the card-type recharge data, and registers a one-second timer and global events that OnDestroy
 * removes. Each card switches between a buy button and a claim button based on its end time, and
 * grays the buy button once a purchase record for its ID exists. A buy click stores the card ID on
 * the parent so that the later pay-success event records that purchase.
 */
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using UEngine = UnityEngine;

namespace GameLib
{
    public class MonthCardView : AorWindowBase
    {
        private AorButton m_btnClose;
        private AorWindowBase m_kAorWindow;

        private GameObject m_objTecentCoin;
        private AorButton m_btnTecentCoin;
        private RectTransform m_rectTecentCoin;
        private Text m_txtTecentCoin;
        private AorRawImage m_imgVip;

        /// <summary>
        /// Goods ID of the card last sent for purchase. SpecCard writes it before SendBuyItem, and
        /// ChenkGouMaiSuccesed reads it because that handler ignores its own arguments.
        /// </summary>
        private string m_nCacheBuyActivityID;

        private AorImage npcIcon;

        protected override void OnStart()
        {
            base.OnStart();

            m_kAorWindow = GetComponent<AorWindowBase>();
            npcIcon = transform.Find("Background/npcIcon").GetComponent<AorImage>();
            npcIcon.LoadImage("TextureTest/NPC/bg_shop2_RGB", "bg_shop2_RGB", null, "TextureTest/NPC/bg_shop2_Mat");

            // Slots come from children named "1" and "2". m_kCards holds exactly these two, and
            // UpdateView fills them by index in the order the model returns card data.
            for (int i = 0; i < 2; i++)
            {
                GameObject obj = UIUtils.GetChild(
                    gameObject,
                    (i + 1).ToString(),
                    true
                );
                SpecCard card = new SpecCard(obj, this);
                m_kCards[i] = card;
            }

            m_btnClose = UIUtils.GetChild<AorButton>(gameObject, "closeBtn", true);
            m_btnClose.onClick.AddListener(CloseView);

            Main.Inst.GlobalEvent.AddEvent(eName.Recharge_MonthCardUpdate, OnReceiveCardUpdate);

            // The coin panel is loaded asynchronously, so every field it sets stays null until the
            // callback below runs.
            if (Main.Inst.IsOpenRecharge(false) && Main.Inst.IsShowTecentCoin)
            {
                ResourceTool.CreatObj(
                    "CommRes/Common/TecentCoin",
                    obj =>
                    {
                        if (null == obj)
                        {
                            return;
                        }

                        // Unity's overloaded equality makes a destroyed component compare equal to
                        // null. If the window closed before loading finished, the new object is
                        // destroyed rather than parented to a dead window.
                        if (this == null)
                        {
                            Destroy(obj);
                            return;
                        }
                        // Passing worldPositionStays false keeps the prefab's local layout, and
                        // the panel stays hidden until UpdateTecentInfo activates it.
                        obj.transform.SetParent(transform, false);
                        m_objTecentCoin = obj;
                        m_objTecentCoin.SetActive(false);
                        // Both handlers are registered only once the panel exists, so pay-success
                        // events raised before the load completes do not reach
                        // ChenkGouMaiSuccesed.
                        Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
                        AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);

                        SDKHandler.inst.SendSDKMsg("selectMoney");
                        UpdateTecentInfo();
                    },
                    default(ELoadType)
                );
            }

            UpdateView();
            TimerManager.AddTimer(1f, OnTimer);
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            Main.Inst.GlobalEvent.RemoveEvent(eName.Recharge_MonthCardUpdate, OnReceiveCardUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.pay_success, ChenkGouMaiSuccesed);
            TimerManager.RemoveTimer(OnTimer);
            // The balance event is removed under the same condition that guarded its registration
            // in OnStart.
            if (Main.Inst.IsOpenRecharge(false) && Main.Inst.IsShowTecentCoin)
            {
                Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
            }
        }

        /// <summary>
        /// Records the purchase of the cached card ID and adds the record to the model only if none
        /// exists yet, so repeated success events add no duplicate. It then runs OnTimer at once,
        /// so the bought card grays without waiting for the next tick.
        /// </summary>
        private void ChenkGouMaiSuccesed(params object[] args)
        {
            LimitcuLiBao limitecare = new LimitcuLiBao(RechargeType.MonthCard, m_nCacheBuyActivityID);
            // 保存限制数据
            limitecare.ChenkPay_Succesed();

            if (null == RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.MonthCard, m_nCacheBuyActivityID))
            {//添加数据
                RechargeModel.Instance.AddLimitcuLibaoData(limitecare);
            }

            OnTimer();
        }

        private void OnTimer()
        {
            // Each tick only refreshes the gray state of the buy buttons from the purchase records
            // and does not reload card data.
            for (int i = 0; i < m_kCards.Length; i++)
            {
                m_kCards[i].OnTimer();
            }
        }

        private void OnReceiveCardUpdate(params object[] args)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            var monthCards = RechargeModel.Instance.GetDatasByType(RechargeItemType.Card);
            for (int i = 0; i < monthCards.Count; i++)
            {
                m_kCards[i].Init(monthCards[i]);
            }
        }

        /// <summary>
        /// 更新腾讯币信息
        /// </summary>
        private void UpdateTecentInfo()
        {
            m_objTecentCoin.SetActive(true);

            // Children are looked up by path from this window's root, so the loaded panel must be
            // reachable as TecentCoin beneath it.
            m_btnTecentCoin = UIUtils.GetChild<AorButton>(gameObject, "TecentCoin/RechargeBtn", true);
            m_btnTecentCoin.onClick.AddListener(() =>
            {
                SDKHandler.inst.SendSDKMsg("buyTencent");
            });

            m_txtTecentCoin = UIUtils.GetChild<Text>(gameObject, "TecentCoin/Txt_Coin", true);
            m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", PlayerModel.Inst.GetTecentCoin());

            m_rectTecentCoin = UIUtils.GetChild(gameObject, "TecentCoin/Img_Coin", true).GetComponent<RectTransform>();
            // The width is set one frame later so that the text rect reflects the new string. The
            // image becomes the text width plus 40 with its height unchanged; for example, a
            // 120-wide text gives a 160-wide image.
            GameUtils.DelayFrameExcute(1, () =>
            {
                m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40,
                    m_rectTecentCoin.sizeDelta.y);
            });
        }

        private void OnGetTencentQSuccess(params object[] args)
        {
            // Missing or empty arguments leave the balance unchanged. Otherwise args[0] must be a
            // string, and the method relies on the fields that UpdateTecentInfo sets.
            if (null == args || (null != args && 0 == args.Length))
            {
                return;
            }
            var coinCount = (string)args[0];
            m_txtTecentCoin.text = Lang.get("Recharge_TecentCoin", coinCount);

            GameUtils.DelayFrameExcute(1, () =>
            {
                m_rectTecentCoin.sizeDelta = new Vector2(m_txtTecentCoin.GetComponent<RectTransform>().sizeDelta.x + 40,
                    m_rectTecentCoin.sizeDelta.y);
            });
        }

        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonthCardView);
        }


        private SpecCard[] m_kCards = new SpecCard[2];

        /// <summary>
        /// Wraps one card slot. The constructor finds its texts and buttons once, and Init stores
        /// the goods entry that OnTimer and both click handlers read, so Init must run before any
        /// of them.
        /// </summary>
        private class SpecCard
        {
            private GameObject m_objItem;
            private MonthCardView m_parent;

            private Text m_txtTitle;
            private Text m_txtGold_1;
            private Text m_txtGold_2;

            private Text m_txtTime;

            private AorButton m_btnBuy;
            private AorButton m_btnGet;
            private Json_Goods m_nGoodData;

            public SpecCard(GameObject obj, MonthCardView parent)
            {
                m_objItem = obj;
                m_parent = parent;

                m_txtTitle = UIUtils.GetChild<Text>(m_objItem, "Title/Text", true);
                m_txtGold_1 = UIUtils.GetChild<Text>(m_objItem, "Txt_Gold_1", true);
                m_txtGold_2 = UIUtils.GetChild<Text>(m_objItem, "Txt_Gold_2", true);

                m_txtTime = UIUtils.GetChild<Text>(m_objItem, "Txt_Time", true);

                m_btnBuy = UIUtils.GetChild<AorButton>(m_objItem, "Btn_Buy", true);
                m_btnBuy.onClick.AddListener(OnBtnBuyClick);

                m_btnGet = UIUtils.GetChild<AorButton>(m_objItem, "Btn_Get", true);
                m_btnGet.onClick.AddListener(OnBtnGetClick);
            }

            /// 每秒钟的定时器
            public void OnTimer()
            {
                LimitcuLiBao limitecare = RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.MonthCard,
                    m_nGoodData.ID);
                if (null != limitecare)
                {//已购买
                    m_btnBuy.SetGray(true);
                }
                else
                {
                    m_btnBuy.SetGray(false);
                }
            }

            public void Init(Json_Goods goodData)
            {
                m_nGoodData = goodData;

                var monthCardConfig = RechargeModel.Instance.GetMonthCardConfig(goodData.ID);
                if (!Main.Inst.IsShowTecentCoin)
                {
                    m_txtTitle.text = string.Format("{0} {1}", monthCardConfig.name,
                        Lang.get("Recharge_Unit", monthCardConfig.price));
                }
                else
                {
                    // With the coin display on, the price is Amount parsed as a float times 10, so
                    // Amount "30" shows 300 followed by the coin unit text. Otherwise the
                    // configured price is formatted with the currency unit.
                    var tecentPrice = StringUtils.Str2Float(goodData.Amount) * 10;
                    m_txtTitle.text = string.Format("{0} {1}{2}", monthCardConfig.name, tecentPrice,
                        Lang.get("Recharge_TecentCoin_Unit"));
                }

                m_txtGold_1.text = monthCardConfig.awardRmb.ToString();

                // Reads the first two award entries, so award must hold at least two; only the
                // second entry is shown.
                var _1Gold = StringUtils.Str2Int(monthCardConfig.award[0]);
                var _2Gold = StringUtils.Str2Int(monthCardConfig.award[1]);
                m_txtGold_2.text = _2Gold.ToString();

                m_txtTime.text = RechargeModel.Instance.GetMonthCardTimeDesc(goodData);

                // An EndTime of -1, or one later than the current Unix time, counts as an active
                // card: buy is hidden and get is shown, with SetGrayWithInteractable given
                // IsGetAward's value. EndTime 100 with a current time of 200 has expired and shows
                // buy again.
                if (m_nGoodData.EndTime == -1 ||
                    (m_nGoodData.EndTime != -1 && m_nGoodData.EndTime > TimeKit.GetNowUnixTime()))
                {
                    m_btnBuy.gameObject.SetActive(false);
                    m_btnGet.gameObject.SetActive(true);
                    if (m_nGoodData.IsGetAward)
                    {
                        m_btnGet.SetGrayWithInteractable(true);
                    }
                    else
                    {
                        m_btnGet.SetGrayWithInteractable(false);
                    }
                }
                else
                {
                    m_btnBuy.gameObject.SetActive(true);
                    m_btnGet.gameObject.SetActive(false);
                }
            }

            private void OnBtnGetClick()
            {
                // After the request completes, Init runs again on the same entry so that the
                // buttons reflect its award state.
                RechargeModel.Instance.SendGetMonthCardAward(m_nGoodData.ID, () =>
                {
                    Init(m_nGoodData);
                });
            }

            private void OnBtnBuyClick()
            {
                LimitcuLiBao limitecare = RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.MonthCard,
                    m_nGoodData.ID);
                if (null != limitecare)
                {//已购买
                    PopViewManager.Instance.ShowPopView(Lang.get("Recharge_Tip_8"), Lang.get("Common_Title"), "",
                        Lang.get("Common_Sure"));
                    return;
                }

                if (!Main.Inst.IsShowTecentCoin)
                {
                    m_parent.m_nCacheBuyActivityID = m_nGoodData.ID;
                    RechargeModel.Instance.SendBuyItem(m_nGoodData);
                    return;
                }

                // The balance must cover Amount times 10, the same price shown in the title, so
                // Amount "6" needs at least 60. If the balance is short, confirming the dialog
                // sends buyTencent to the SDK instead of buying.
                if (PlayerModel.Inst.GetTecentCoin() >= StringUtils.Str2Float(m_nGoodData.Amount) * 10)
                {
                    m_parent.m_nCacheBuyActivityID = m_nGoodData.ID;
                    RechargeModel.Instance.SendBuyItem(m_nGoodData);
                }
                else
                {
                    PopViewManager.Instance.ShowConfirmView(
                        Lang.get("Recharge_TecentNotEnough"), "", "",
                        args =>
                        {
                            SDKHandler.inst.SendSDKMsg("buyTencent");
                        }
                    );
                }
            }
        }
    }
}
