/*
 * Drives the recharge tab of the VIP view. The outer class locates its widgets, then Init pulls
 * the Normal goods list from RechargeModel and fills one SpecRechargeItem per entry, reusing items
 * by index. Each SpecRechargeItem binds one cloned widget to a Json_Goods and picks its price
 * text, tag, mask and description from the goods fields; month cards also use MonthCardConfig.
 * Clicking an item sends the purchase through RechargeModel. In coin-display mode, a balance below
 * ten times the amount shows a confirm popup that only sends an SDK message. The VIP button calls
 * ChangeTag on the owning VIPView.
 */
using GameLib;
using HonorCore.Misc;
using System;
using System.Collections.Generic;
using HonorFore.GUI.AorUI;
using HonorCore.Time;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.MiniJson;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// VIP界面充值
    /// </summary>
    public class VipView_Recharge
    {
        /// <summary>
        /// Wraps one goods widget; the constructor binds children and the click handler once, and
        /// Init can be called again to rebind the same widget to other goods.
        /// </summary>
        private class SpecRechargeItem
        {
            private GameObject m_objItem;
            private ItemPref m_kItem;
            private Text m_txtName;
            private Text m_txtDesc;
            private Text m_txtCost;
            private AorImage m_imgTag;
            private AorButton m_btnItem;
            private GameObject m_objMask;             // 组合列表隐藏的月卡提示

            /// <summary>
            /// Goods from the latest Init call; the click handler buys whatever is stored here.
            /// </summary>
            private Json_Goods m_nGood;
            
            public SpecRechargeItem(GameObject obj)
            {
                m_objItem = obj;
                m_kItem = UIUtils.GetChild<ItemPref>(m_objItem, "Item",true);
                
                m_txtName = UIUtils.GetChild<Text>(m_objItem, "Item/nameBG/Text", true);
                m_txtDesc = UIUtils.GetChild<Text>(m_objItem, "Txt_Desc", true);
                m_txtCost = UIUtils.GetChild<Text>(m_objItem, "Txt_Cost", true);
                m_imgTag = UIUtils.GetChild<AorImage>(m_objItem, "Img_Tag", true);
                m_objMask = UIUtils.GetChild(m_objItem, "Mask", true);

                m_btnItem = m_objItem.GetComponent<AorButton>();
                // The listener is added only in the constructor, so repeated Init calls do not
                // stack click handlers.
                m_btnItem.onClick.AddListener(OnBtnItemClick);
            }

            public void Init(Json_Goods config)
            {
                m_nGood = config;
                
                m_kItem.SetData(config,false,false);

                m_txtName.text = config.Name;
                // Coin-display mode shows ten coins per currency unit, so an Amount of "6" is
                // shown as 60.
                if (!Main.Inst.IsShowTecentCoin)
                {
                    m_txtCost.text = Lang.get("Recharge_Unit_Simple", config.Amount);
                }
                else
                {
                    int nPrice = StringUtils.Str2Int(config.Amount) * 10;
                    m_txtCost.text = Lang.get("Recharge_TecentCoin", nPrice);
                }
                
                // The tag shows for first-double goods not yet bought (BuyCount at or below 0) or
                // for goods with GroomType 1, and is hidden otherwise.
                if (config.IsFirstDouble && config.BuyCount <= 0)
                {
                    m_imgTag.gameObject.SetActive(true);
                }
                else
                {
                    if (config.GroomType == 1)
                    {
                        m_imgTag.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_imgTag.gameObject.SetActive(false);
                    }
                }
                // Month cards (Type 1) whose EndTime is -1 get the mask overlay; every other case
                // hides it.
                if (1 == config.Type && config.EndTime == -1)
                {
                    m_objMask.SetActive(true);
                }
                else
                {
                    m_objMask.SetActive(false);
                }

                if (config.Type == 1)  // 月卡的话需要有月卡设定的天数
                {
                    MonthCardConfig card = RechargeModel.Instance.GetMonthCardConfig(config.ID);
                    // The second entry of the card's award is parsed as the given amount and
                    // appears in every card description.
                    int give = StringUtils.Str2Int(card.award[1]);
                    // Cards with day 0 pick their text by EndTime alone: -1 uses
                    // Recharge_Card_Desc_4 with the name, and any other value uses Desc_2 with the
                    // rate.
                    if (card.day == 0)
                    {
                        if (config.EndTime == -1)
                        {
                            m_txtDesc.text = Lang.get("Recharge_Card_Desc_4", config.Name, give);
                        }
                        else
                        {
                            m_txtDesc.text = Lang.get("Recharge_Card_Desc_2", config.Rate, give);
                        }
                    }
                    else
                    {
                            // For day-limited cards, an EndTime of 0 or in the past shows the
                            // purchase text with the day count. A future EndTime shows the
                            // remaining days plus one, so 2 returned by GetDayToSpecTime is
                            // displayed as 3.
                            if (config.EndTime == 0 || config.EndTime <= TimeKit.GetNowUnixTime())
                            {
                                m_txtDesc.text = Lang.get("Recharge_Card_Desc_1", config.Rate, give, card.day);
                            }
                            else if (config.EndTime > TimeKit.GetNowUnixTime())
                            {
                                int left = TimeUtils.GetDayToSpecTime(config.EndTime);
                                m_txtDesc.text = Lang.get("Recharge_Card_Desc_3", config.Name, give, (left + 1));
                            }
                    }
                }
                else
                {
                    // Non-card goods reuse the tag's first-double condition to choose the
                    // bonus-rate text over Desc1.
                    if (config.IsFirstDouble && config.BuyCount <= 0)
                    {
                        m_txtDesc.text = Lang.get("Recharge_Desc_1", config.Rate);
                    }
                    else
                    {
                        m_txtDesc.text = config.Desc1;
                    }
                }

                // Visibility is applied last, after every text is set, so a hidden item still
                // holds the current goods data.
                if (config.IsVisible == true)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }

            private void OnBtnItemClick()
            {
                if (!Main.Inst.IsShowTecentCoin)
                {
                    RechargeModel.Instance.SendBuyItem(m_nGood);
                }
                else
                {
                    // The balance check parses Amount as a float and scales it by ten, matching
                    // the coin price shown in Init.
                    if (PlayerModel.Inst.GetTecentCoin() >= StringUtils.Str2Float(m_nGood.Amount) * 10)
                    {
                        RechargeModel.Instance.SendBuyItem(m_nGood);
                    }
                    else
                    {
                        // A short balance sends no purchase; confirming the popup only sends the
                        // buyTencent message to the SDK.
                        PopViewManager.Instance.ShowConfirmView(Lang.get("Recharge_TecentNotEnough"), "", "", new CallBack<object[]>(arg =>
                        {
                            SDKHandler.inst.SendSDKMsg("buyTencent");
                        }));
                    }
                }
            }

            public void Show()
            {
                m_objItem.SetActive(true);
            }

            public void Hide()
            {
                m_objItem.SetActive(false);
            }
        }

        

        private GameObject m_objWgt;
        private VIPView m_kVipView;

        private RectTransform m_rectPanel;
        private GameObject m_objGrid;
        private RectTransform m_rectGrid;

        private GameObject m_objItemTemp;

        private List<SpecRechargeItem> m_kCardList = new List<SpecRechargeItem>();           
        private List<SpecRechargeItem> m_kItemList = new List<SpecRechargeItem>();              

        private AorButton m_btnVip;

        public VipView_Recharge(GameObject obj, VIPView kVipView)
        {
            m_objWgt = obj;
            m_kVipView = kVipView;

            // The VIP button calls ChangeTag on the owning view.
            m_btnVip = UIUtils.GetChild<AorButton>(m_objWgt, "VipBtn", true);
            m_btnVip.onClick.AddListener(OnBtnVipClick);
            
            // Template cloned once per goods entry; clones are parented under the Grid/Item node
            // rather than beside the template.
            m_objItemTemp = UIUtils.GetChild(m_objWgt, "Item", true);

            m_rectPanel = UIUtils.GetChild(m_objWgt, "ScrollList/Grid", true).GetComponent<RectTransform>();
            m_objGrid = UIUtils.GetChild(m_objWgt, "ScrollList/Grid/Item", true);
            m_rectGrid = m_objGrid.GetComponent<RectTransform>();

            Init();
        }

        public void Init()
        {
            List<Json_Goods> temp = RechargeModel.Instance.GetDatasByType(RechargeItemType.Normal); 

            // Items are reused by index and created only when the list is shorter than the goods
            // count. For example, a second Init with 5 goods after 3 clones two more and
            // re-initializes the first three.
            for (int i = 0; i < temp.Count; i++)
            {
                if (m_kItemList.Count <= i)
                {
                    GameObject obj = m_objItemTemp.AddChild(m_objGrid.transform,true);
                    SpecRechargeItem item = new SpecRechargeItem(obj);
                    m_kItemList.Add(item);
                }
                m_kItemList[i].Init(temp[i]);
            }
        }

        private List<Json_Goods> pay_goods_list(string args)
        {
            // Expects a JSON array of objects, and each element is passed to the Json_Goods
            // constructor as a string-keyed dictionary.
            List<object> json = Json.Decode(args) as List<object>;
            List<Json_Goods> goods = new List<Json_Goods>();
            for(int i=0; i<json.Count; i++)
            {
                goods.Add(new Json_Goods(json[i] as Dictionary<string, object>));
            }
            return goods;
        }

        public void Show()
        {
            m_objWgt.SetActive(true);
        }

        public void Hide()
        {
            m_objWgt.SetActive(false);
        }

        private void OnBtnVipClick()
        {
            m_kVipView.ChangeTag();
        }
    }
}
