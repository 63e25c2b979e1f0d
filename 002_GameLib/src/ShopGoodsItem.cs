/*
 * Displays one shop goods entry and drives its buy, buy-and-use and use flows. RefreshItem
 * receives the shop, the goods and a button label, caches them, and rebuilds the whole row: name,
 * rebate, hot tag, VIP limits, purchase-limit text, item icon, description, price and action
 * button. Buff or protect items that are already in the bag get a Use button, other buff or
 * protect items get Buy-and-Use, and ordinary goods get Buy, which opens a quantity popup. OnStart
 * subscribes to a shop-purchase event, which recolours the price, and to a VIP-level event, which
 * rebuilds the row; OnDisable removes both. RefreshItem must run before either event fires or any
 * button is clicked, because all of them read the cached data.
 */
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class ShopGoodsItem : MonoSwitch
    {
        private Transform itemPos;
        private Transform itemPre;
        private AorText nameLabel;
        private Transform rebateObj;
        private AorText rebateLabel;
        private AorText state;
        private AorShrinkText value;
        private AorText infoText;
        private AorText cost;
        private AorText num;
        private GameObject hotTip;
        private AorButton selectbtn;
        private AorText selectBtnText;
        private GameObject NoActiveMask;
        private Transform VIP;
        private AorText VIPCtrl;

        private Transform vipLvLimitTrans;
        private AorText vipLvLimitText;

        private Text m_txtTime;
        #region [==coder-add==]

        /// <summary>
        /// Set by RefreshItem so that the parameterless refresh, the event handlers and the button
        /// callbacks can redraw or act without being passed the data again.
        /// </summary>
        private ShopData m_shopData;
        private ShopGoodsData m_goodsData;
        private string m_btnName;

        /// <summary>
        /// Chosen from the shop type in RefreshItem and passed to the buy popup. Shop types that
        /// the switch does not handle keep the previous value, which starts as Mall.
        /// </summary>
        private BuyPopType _BuyPopType = BuyPopType.Mall;

        /// <summary>
        /// Buff id of the goods item, read by OnTimer to find its queue entry. Zero means there is
        /// no buff to track. It is only written when the item is not a protect item, so it keeps
        /// its earlier value otherwise.
        /// </summary>
        public long m_nBuffId = 0;
        /// <summary>
        /// True when the item's child type is protect_goods. It selects the buff-style layout in
        /// RefreshItem and makes OnTimer read the Protect queue.
        /// </summary>
        public bool m_bIsProtectedItem = false;

        #endregion

        public override void OnAwake()
        {
            base.OnAwake();
            itemPos = transform.Find("itemPos");
            // Existing icon child named "item". If it is not found, RefreshItem loads an item
            // prefab into itemPos instead.
            itemPre = itemPos.Find("item");
            hotTip = transform.Find("Hot").gameObject;
            nameLabel = UIUtils.GetChild<AorText>(transform, "nameBG/Text", true);
            rebateObj = itemPos.Find("rebate");
            rebateLabel = UIUtils.GetChild<AorText>(rebateObj, "Text", true);

            // This child and its text may be absent, so RefreshItem checks both for null before
            // using them.
            vipLvLimitTrans = itemPos.Find("vipLimet");
            vipLvLimitText = UIUtils.GetChild<AorText>(vipLvLimitTrans, "Text", true);

            state = UIUtils.GetChild<AorText>(transform, "State", true);
            value = UIUtils.GetChild<AorShrinkText>(transform, "value1", true);
            infoText = UIUtils.GetChild<AorText>(transform, "infoText", true);
            cost = UIUtils.GetChild<AorText>(transform, "price", true);
            num = UIUtils.GetChild<AorText>(transform, "Num", true);
            selectbtn = UIUtils.GetChild<AorButton>(transform, "Btn", true);
            selectBtnText = UIUtils.GetChild<AorText>(selectbtn.transform, "Text", true);
            NoActiveMask = transform.Find("NoActiveMask").gameObject;
            VIP = UIUtils.GetChild<Transform>(transform, "VIP", true);
            VIPCtrl = UIUtils.GetChild<AorText>(VIP, "VIPCtr", true);
            // Remaining-time label, updated by OnTimer.
            m_txtTime = UIUtils.GetChild<Text>(transform, "Txt_Time", true);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // These registrations pair with the RemoveEvent calls in OnDisable.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.ShopBuyItem, new HonorCore.Enent.EventCallBack(RefreshColor));
            Main.Inst.GlobalEvent.AddEvent(eName.VipLVChange, new HonorCore.Enent.EventCallBack(RefreshItem));

        }

        /// <summary>
        /// Recomputes the cost of one unit and paints it white when the player can afford it, red
        /// when not. It runs on every shop-purchase event, because a purchase made in any row
        /// changes the balance.
        /// </summary>
        public void RefreshColor(params object[] args)
        {
            int costCount = m_shopData.OnNeedToCost(m_goodsData.id, true, 1, ShopBoughtGoodsData.BuyTimesType.day);
            cost.color = PlayerModel.Inst.CheckCoinEnough((ResType)m_goodsData.Config.priceType, costCount, false, "") ? Color.white : ColorTools.Color_NewRed;
        }

        /// <summary>
        /// Event-handler form that rebuilds the row from the cached data, for example after a VIP
        /// level change.
        /// </summary>
        public void RefreshItem(params object[] args)
        {
            RefreshItem(m_shopData, m_goodsData, m_btnName);
        }

        public void RefreshItem(ShopData shopData, ShopGoodsData goodsData, String btnName)
        {
            m_shopData = shopData;
            m_goodsData = goodsData;
            m_btnName = btnName;
            // Built for a quantity of 1. Its count is overwritten with the configured bundle count
            // further down, before the icon is filled.
            ItemData itemData = ItemData.GetNewItemData(m_goodsData.Config.goodsId, null, 1);
            if (itemData.baseData.childType == (int)ItemChildType.protect_goods)
            {
                m_bIsProtectedItem = true;
            }
            else
            {
                m_nBuffId = itemData.baseData.buffId;
                m_bIsProtectedItem = false;
            }

            if (itemData == null)
            {
                Debug.LogError("ItemData空" + m_goodsData.Config.goodsId);
            }



            SetTextValue(nameLabel, itemData.name);
            nameLabel.color = GameUtils.GetColorByQuality(itemData.baseData.quality);

            rebateObj.gameObject.SetActive(m_goodsData.IsInRebate);
            SetTextValue(rebateLabel, m_goodsData.GetRebateStr);
            hotTip.SetActive(m_goodsData.hot);

            // The VIP badge is hidden first, then shown only when a VIP limit exists and the
            // player is below it. For example, with a limit of 5, VipLv 3 shows "Shop_LevelLimit"
            // with 5, while VipLv 5 keeps the badge hidden.
            if (vipLvLimitTrans != null)
            {
                vipLvLimitTrans.gameObject.SetActive(false);
            }

            if (m_goodsData.VipLevelLimitBuy > 0 && vipLvLimitText != null)
            {
                if (PlayerModel.Inst.VipLv < m_goodsData.VipLevelLimitBuy)
                {

                    vipLvLimitTrans.gameObject.SetActive(true);
                    vipLvLimitText.text = Lang.get("Shop_LevelLimit", m_goodsData.VipLevelLimitBuy);
                }
                else
                {
                    vipLvLimitTrans.gameObject.SetActive(false);
                }
            }

            // Goods without a purchase limit show no state text. Limited goods show remaining and
            // maximum counts, both queried with 99 as the second argument.
            if (!m_goodsData.IsLimitBuy)
            {
                state.text = "";
            }
            else
            {
                state.text = Lang.get("ShopMallItem_1", m_shopData.CanBuyCount(m_goodsData.id, 99),
                                         m_shopData.MaxBuyCount(m_goodsData.id, 99));


                // When the maximum count is 0 and the goods are VIP-limited, the count text is
                // replaced by the VIP level required to buy.
                if (m_shopData.MaxBuyCount(m_goodsData.id, 99) == 0)
                {
                    if (m_goodsData.IsVipLimitBuy)
                    {
                        state.text = Lang.get("ShopCanBuyVipLv", m_goodsData.CanBuyVipLv);
                    }
                }
            }
            itemData.count = m_goodsData.Config.count;

            // Without an icon child, the item prefab is loaded asynchronously into itemPos. Naming
            // it "item" and caching itemPre lets later refreshes reuse it through the else branch.
            if (itemPre == null)
            {
                ItemPref.LoadPref((item) =>
                {
                    // The load can finish after this component has been destroyed; Unity's
                    // overloaded null check on this then returns true, so the icon is not touched.
                    if (this == null)
                        return;

                    itemPre = item.transform;
                    item.name = "item";
                    ItemPref item_pre = item.GetComponent<ItemPref>();
                    item_pre.SetData(itemData, true, true);
                    item_pre.ShowCount(true);
                    item_pre.ShowName(false);
                }, itemPos, ItemPref.ItemPrefType.prop);
            }
            else
            {
                ItemPref item_pre = itemPre.GetComponent<ItemPref>();
                item_pre.SetData(itemData, true, true);
                item_pre.ShowCount(true);
                item_pre.ShowName(false);
            }

            // When the description overflows, the text is cut to NowCharacterCount - 3 characters
            // plus "...". For example, 20 fitting characters become 17 characters followed by the
            // ellipsis.
            value.text = itemData.baseData.desc;
            if (value.isCross)
            {
                value.text = value.text.Substring(0, value.NowCharacterCount - 3) + "...";
            }


            // Picks the popup type and the info line from the shop type. Mall and ArmyGroup clear
            // the info text, TownSpecialty shows the town name looked up by cityID, and
            // MagicDragonHole leaves the info text as it was.
            switch (m_shopData.shopType)
            {
                case Def.ShopType.Mall:
                    _BuyPopType = BuyPopType.Mall;
                    infoText.text = "";
                    break;
                case Def.ShopType.ArmyGroup:
                    infoText.text = "";
                    _BuyPopType = BuyPopType.ArmyGroup;
                    break;
                case Def.ShopType.TownSpecialty:
                    int _tid = m_goodsData.Config.cityID;

                    MapAreaTownConfig _config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_goodsData.Config.cityID);
                    infoText.text = Lang.get("ShopMallItem_4") + _config.name;
                    _BuyPopType = BuyPopType.TownSpecialty;

                    break;
                case Def.ShopType.MagicDragonHole:
                    _BuyPopType = BuyPopType.MagicDragon;
                    break;
            }

            // Price of a single unit. It is used both for the displayed cost and for the
            // affordability colour.
            int needCost = m_shopData.OnNeedToCost(m_goodsData.id, true, 1, ShopBoughtGoodsData.BuyTimesType.day);
            int hasNum = BagManager.Inst.GetItemDataCountBySid(itemData.baseData.id);

            // Checked without prompting; the result is only used to decide whether the VIP panel
            // is shown at the end.
            bool enough = m_shopData.IsAbleToBuy(m_goodsData.id, false, "");
            int _canBuycount = m_shopData.CanBuyCount(m_goodsData.id, 99);
            // Hidden by default; only the owned buff/protect branch shows the owned count.
            num.gameObject.SetActive(false);

            // Buff and protect goods that are already owned get a Use button and the owned count
            // instead of a price.
            if (IsBuffType || m_bIsProtectedItem)
            {
                //buff
                if (hasNum > 0)
                {
                    cost.gameObject.SetActive(false);
                    num.gameObject.SetActive(true);
                    num.text = Lang.get("Common_HasHad1", hasNum);
                    selectBtnText.text = Lang.get("Common_Use");
                    UIUtils.JustAddOneButtonEvent(selectbtn, OnBtnUseClick);
                    selectbtn.gameObject.SetActive(true);
                    NoActiveMask.SetActive(false);
                }
                else
                {
                    cost.text = "";
                    selectbtn.gameObject.SetActive(true);

                    int maxCount = m_shopData.MaxBuyCount(m_goodsData.id, 99);
                    // While purchases remain, the price and a Buy-and-Use button are shown. When
                    // none remain, the price and button are hidden and the inactive mask covers
                    // the row.
                    if (_canBuycount > 0)
                    {
                        cost.gameObject.SetActive(true);
                        cost.color = PlayerModel.Inst.CheckCoinEnough((ResType)(goodsData.Config.priceType), needCost, false,"") ? Color.white : ColorTools.Color_NewRed;
                        cost.text = BriefTextPicHandler.GetPicString((ResType)m_goodsData.Config.priceType) + " " + needCost;
						BriefTextPicHandler.ShowLabel(cost);
                        NoActiveMask.SetActive(false);
                        selectBtnText.text = Lang.get("Common_BuyAndUse");
                        UIUtils.JustAddOneButtonEvent(selectbtn, OnBtnBuyAndUseClick);
                    }
                    else
                    {
                        cost.gameObject.SetActive(false);
                        selectbtn.gameObject.SetActive(false);
                        NoActiveMask.SetActive(true);
                    }
                }
            }
            else
            {
                // Ordinary goods follow the same remaining-count rule, but use the caller's button
                // label and the Buy flow.
                if (_canBuycount > 0)
                {
                    cost.color = PlayerModel.Inst.CheckCoinEnough((ResType)(goodsData.Config.priceType), needCost, false,"") ? Color.white : ColorTools.Color_NewRed;
                    cost.text = BriefTextPicHandler.GetPicString((ResType)m_goodsData.Config.priceType) + " " + needCost;
					BriefTextPicHandler.ShowLabel(cost);
                    NoActiveMask.SetActive(false);
                    SetTextValue(selectBtnText, m_btnName);
                    UIUtils.JustAddOneButtonEvent(selectbtn, OnBtnBuyClick);
                    cost.gameObject.SetActive(true);
                    selectbtn.gameObject.SetActive(true);
                }
                else
                {
                    cost.gameObject.SetActive(false);
                    selectbtn.gameObject.SetActive(false);
                    NoActiveMask.SetActive(true);
                }
            }

            // The VIP panel appears only when buying is currently blocked, the goods are
            // VIP-limited, and GetNextVipLimit returns true. Its text combines the next level with
            // that level's extra count plus limitCount[0]; for example, limitInfo (6, 2) with
            // limitCount[0] = 3 gives the arguments 6 and 5.
            if (VIPCtrl != null)
            {
                var limitInfo = new KeyValuePair<int, int>();

                bool bNeedShow = m_goodsData.GetNextVipLimit(out limitInfo);
                VIP.gameObject.SetActive(!enough && m_goodsData.IsVipLimitBuy && bNeedShow);
                VIPCtrl.text = bNeedShow ? Lang.get("ShopModel_4", limitInfo.Key, limitInfo.Value + m_goodsData.Config.limitCount[0]) : "";
            }
        }

        /// <summary>
        /// Lets the optional text fields be set without a null check at each call site.
        /// </summary>
        public void SetTextValue(AorText t, string value)
        {
            if (t == null)
            {
                return;
            }
            t.text = value;
        }

        /// <summary>
        /// Buy flow: check the VIP level, check purchasability with prompting enabled, then open
        /// the quantity popup with the owned count, remaining count and single-unit cost. The popup
        /// callback validates again and then sends the purchase.
        /// </summary>
        public void OnBtnBuyClick()
        {
            ItemData _itemData = ItemData.GetNewItemData(m_goodsData.Config.goodsId, null, 1);

            if (PlayerModel.Inst.VipLv < m_goodsData.VipLevelLimitBuy)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("VIP_Tip4"), 0.5f);
                return;
            }

            bool enough = m_shopData.IsAbleToBuy(m_goodsData.id, true, "");
            if (!enough)
            {
                return;
            }
            int ownedCount = BagManager.Inst.GetItemDataCountBySid(m_goodsData.Config.goodsId);
            ResType _ResType = (ResType)m_goodsData.Config.priceType;
            int _cost = m_shopData.OnNeedToCost(m_goodsData.Config.id, true, 1, ShopBoughtGoodsData.BuyTimesType.day);

            PopViewManager.Instance.ShowBuyPopView(m_goodsData.Config, ownedCount, _itemData.baseData.name, _BuyPopType, m_shopData.CanBuyCount(m_goodsData.id, 99), _ResType, _cost, true, Lang.get("Shop_Buy"), (num, array) =>
            {
                // Cost is recomputed for the chosen quantity, so the coin check and the deduction
                // use the total for num units rather than for one.
                _cost = m_shopData.OnNeedToCost(m_goodsData.id, true, num, ShopBoughtGoodsData.BuyTimesType.day);

                if (!PlayerModel.Inst.CheckCoinEnough(_ResType, _cost, true,""))
                {
                    return;
                }

                // Checked again inside the callback because the remaining count may have changed
                // while the popup was open.
                bool can = m_shopData.IsAbleToBuy(m_goodsData.id, false, "");
                if (!can)
                {
                    var sb = new StringBuilder();
                    sb.Append(Lang.get("Shop_Buy_Over"));
                    PopViewManager.Instance.ShowFloatView(sb.ToString(), 0.5f);
                    return;
                }

                // On success, the coin is deducted locally, this row is redrawn, and ShopBuyItem
                // is dispatched so every listening row recolours its price.
                ShopModel.Instance.OnShopBuy(m_shopData.shopType, (int)m_goodsData.id, num, () =>
                {
                    PlayerModel.Inst.UseCoinResource(_ResType, _cost);

                    RefreshItem(m_shopData, m_goodsData, m_btnName);

                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShopBuyItem);
                });
            }, null, "", "");
        }

        /// <summary>
        /// Linear search for the queue entry whose SID matches the buff id; returns null when none
        /// matches.
        /// </summary>
        MSGQueueItemData GetItemByBuffId(long buffId, List<MSGQueueItemData> dataList)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].SID == buffId)
                {
                    return dataList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True when any of the goods' show types equals Special3. Together with
        /// m_bIsProtectedItem, this selects the use and buy-and-use layout in RefreshItem.
        /// </summary>
        bool IsBuffType
        {
            get
            {
                for (int i = 0; i < m_goodsData.Config.showType.Length; i++)
                {
                    if (m_goodsData.Config.showType[i] == (int)Def.ShopMallItemShowType.Special3)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Sends the use request and redraws the row once it completes, so the owned count and the
        /// button state update.
        /// </summary>
        public void OnBtnUseClick()
        {
            MainBuffModel.Instance.SendUseBuff(m_goodsData.goodsId, () =>
            {
                RefreshItem(m_shopData, m_goodsData, m_btnName);
            });
        }

        public void OnBtnBuyAndUseClick()
        {
            // Compares the player's coin with the single-unit cost taken from this shop type's
            // entry in ShopDic. When it falls short, the player is told and nothing is sent.
            if (PlayerModel.Inst.GetCoinCount((ResType)(m_goodsData.Config.priceType)) < ShopModel.Instance.ShopDic[m_shopData.shopType].OnNeedToCost(m_goodsData.Config.id, true, 1, ShopBoughtGoodsData.BuyTimesType.day))
            {
                // This one price type gets the GameUtils.ShowNoEnoughRmb prompt; every other type
                // gets a float message naming the currency.
                if (m_goodsData.Config.priceType == 90101)
                {
                    GameUtils.ShowNoEnoughRmb();
                    return;
                }
                PopViewManager.Instance.ShowFloatView(Lang.get("_Not_Enough", Lang.get(((ResType)(m_goodsData.Config.priceType)).ToString())), 0.5f);
                return;
            }
            int cost = ShopModel.Instance.ShopDic[m_shopData.shopType].OnNeedToCost(m_goodsData.Config.id, true, 1, ShopBoughtGoodsData.BuyTimesType.day);
            ItemConfig item = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_goodsData.Config.goodsId);
            string name = ColorTools.HandlerTextAddColorForquality(item.quality, item.name);
            ResType type = (ResType)(m_goodsData.Config.priceType);
            // Confirmation shows the cost, the currency name and the item name coloured by
            // quality. Only after confirmation is the combined buy-and-use request sent.
            PopViewManager.Instance.ShowConfirmView(Lang.get("BuyAndUse_CommonTip", cost, Lang.get((type).ToString()), name), Lang.get("Common_Title"), "", (args) =>
            {
                MainBuffModel.Instance.SendBuyAndUseBuff(m_shopData.shopType, m_goodsData.id, m_goodsData.goodsId, () =>
                {
                    // After success the row is redrawn, other rows are told to recolour, and a
                    // success float is shown.
                    RefreshItem(m_shopData, m_goodsData, m_btnName);

                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShopBuyItem);

                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_BuySucceed"), 0.5f);
                });
            });
        }

        /// <summary>
        /// Updates the remaining-time label once per call and schedules itself again after one
        /// second while the component exists. Once Unity reports it destroyed, the timer is removed
        /// instead.
        /// </summary>
        public void OnTimer()
        {
            if (this != null)
            {
                List<MSGQueueItemData> _MSGQueueList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);
                MSGQueueItemData _MSGQueueItemData = null;
                // Protect items read the Protect queue entry keyed by the player's uid. Buff items
                // with a non-zero id search the Buff list. Anything else leaves the entry null,
                // which hides the label.
                if (m_bIsProtectedItem)
                {
                    _MSGQueueItemData = MSGQuequeManager.Inst.GetMSGQueue(StringUtils.Str2Long(PlayerModel.Inst.Uid), MSGQueueType.Protect);
                }
                else if ((m_nBuffId != 0) && (!m_bIsProtectedItem))
                {
                    _MSGQueueItemData = GetItemByBuffId(m_nBuffId, _MSGQueueList);
                }

                if (_MSGQueueItemData == null)
                {
                    m_txtTime.gameObject.SetActive(false);
                }
                else
                {
                    m_txtTime.gameObject.SetActive(true);
                    // Remaining time is formatted by TimeUtils.GetTimeDesc with 3 as its second
                    // argument.
                    m_txtTime.text = TimeUtils.GetTimeDesc(_MSGQueueItemData.LeftTime, 3);
                }
                TimerManager.AddTimer(1f, OnTimer, true);
            }
            else
            {
                TimerManager.RemoveTimer(OnTimer);
            }
        }

        /// <summary>
        /// Removes the two subscriptions added in OnStart.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ShopBuyItem, new HonorCore.Enent.EventCallBack(RefreshColor));
            Main.Inst.GlobalEvent.RemoveEvent(eName.VipLVChange, new HonorCore.Enent.EventCallBack(RefreshItem));
        }
    }
}
