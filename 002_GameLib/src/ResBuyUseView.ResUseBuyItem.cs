/*
 * Drives one row of a resource tab's list, which can stand for a boost sold in the mall, an item
 * already in the bag, or a mall good not yet owned. The three Init methods set the row's data,
 * name prefix and buff id, then call Refresh. Refresh picks the item or boost panel and shows
 * either a use button with the owned count or a buy button with cost and limits. Button clicks go
 * back to the outer view, which does the use or purchase and calls Refresh and OnTimer again;
 * OnTimer shows the remaining time of a running boost.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using UnityEngine;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Config;
using HonorCore.Net.Erl;
using HonorCore;
using HonorFore.App;



namespace GameLib
{
    public partial class ResBuyUseView : AorWindowBase
    {
        class ResUseBuyItem
        {
            GameObject m_objItem;
            ResBuyUseView m_parent;
            ItemPrefBase m_kIcon;
            Text m_txtName;
            Text m_txtNum;
            Text m_txtLimit;

            AorButton m_btnUse;
            AorButton m_btnBuyAndUse;
            Text m_txtCost;
            Transform buyLimit;

            GameObject m_objItemInfo;
            Text m_txtItemDesc;

            GameObject m_objBuffInfo;
            Text m_txtBuffTime;
            Text m_txtBuffDesc;

            /// <summary>
            /// Null for rows built from a bag item, which have no shop entry to buy from.
            /// </summary>
            public ShopGoodsData m_Data;
            /// <summary>
            /// Set only by Refresh when the row shows the buy button; the outer view reads it for
            /// the price check.
            /// </summary>
            public ShopGoodsConfig m_Config;
            ShopData m_ShopData;
            public ItemData itemdata;

            /// <summary>
            /// Nonzero only for rows set up by InitBuffData; the outer timer skips rows where it is
            /// zero.
            /// </summary>
            public long m_nBuffId;
            public bool m_bIsProtectedItem;

            /// <summary>
            /// Binds the row's parts by prefab path, wires both buttons to forward clicks to the
            /// parent, and caches the mall shop data used for buy checks.
            /// </summary>
            public ResUseBuyItem(GameObject obj, ResBuyUseView parent)
            {
                m_objItem = obj;
                m_parent = parent;
                Transform trans = obj.transform;
                m_kIcon = trans.Find("root/ItemPref/ItemPref").GetComponent<ItemPrefBase>();
                m_kIcon.Itemtype = ItemPrefBase.ItemBaseType.prop;
                m_txtName = trans.Find("root/NamePanel/Txt_Name").GetComponent<AorText>();
                m_txtLimit = trans.Find("root/NamePanel/Txt_Limit").GetComponent<AorText>();
                m_txtNum = trans.Find("root/Btn_Use/Txt_Num").GetComponent<AorText>();
                m_objItemInfo = trans.Find("root/Item").gameObject;
                m_txtItemDesc = m_objItemInfo.transform.Find("Txt_Desc").GetComponent<AorText>();


                m_objBuffInfo = trans.Find("root/Buff").gameObject;
                m_txtBuffTime = UIUtils.GetChild<AorText>(m_objBuffInfo, "Txt_Time");
                m_txtBuffDesc = UIUtils.GetChild<AorText>(m_objBuffInfo, "Txt_Desc");




                m_txtCost = UIUtils.GetChild<AorText>(m_objItem, "root/Btn_BuyAndUse/costPanel/Cost");
                buyLimit = m_objItem.transform.Find("root/BuyLimit");
                m_btnUse = UIUtils.GetChild<AorButton>(m_objItem, "root/Btn_Use");
                m_btnUse.onClick.AddListener(OnBtnUseClick);
                m_btnBuyAndUse = UIUtils.GetChild<AorButton>(m_objItem, "root/Btn_BuyAndUse");
                m_btnBuyAndUse.onClick.AddListener(OnBtnBuyAndUseClick);

                // The mall entry must already be in ShopDic when a row is built, or this
                // dictionary lookup throws.
                m_ShopData = ShopModel.Instance.ShopDic[Def.ShopType.Mall];
            }

            public void Init(ShopGoodsData data, int index)
            {
                m_Data = data;
                // Rows get a letter prefix by kind (D for shop goods, E for bag items, B for
                // boosts) followed by the list index; the outer grid is set to Alphabetic sorting.
                m_objItem.name = string.Format("D_{0}", index);

                // An item record is made from the good's item id, so Refresh reads its config and
                // bag count the same way as for bag items.
                itemdata = ItemData.GetNewItemData(data.Config.goodsId);
                // Reset because a pooled row may have shown a boost before.
                m_nBuffId = 0;
                Refresh();
            }

            public void Init(ItemData data, int index)
            {
                m_Data = null;
                m_objItem.name = string.Format("E_{0}", index);

                itemdata = data;
                m_nBuffId = 0;
                Refresh();
            }

            public void InitBuffData(ShopGoodsData data, int index)
            {
                m_Data = data;
                m_objItem.name = string.Format("B_{0}", index);

                itemdata = ItemData.GetNewItemData(data.Config.goodsId);
                // The buff id comes from the item config; it routes this row to the buff panel and
                // to the outer timer.
                m_nBuffId = itemdata.baseData.buffId;

                Refresh();
            }

            public void Refresh()
            {
                if(m_Data == null && itemdata == null)
                {
                    Hide();
                    return;
                }

                // Boost rows show the description in the buff panel; all other rows show it in the
                // item panel.
                ItemConfig data = itemdata.baseData;
                if (m_nBuffId != 0)
                {
                    m_objBuffInfo.SetActive(true);
                    m_txtBuffDesc.text = data.desc;

                    m_objItemInfo.SetActive(false);
                }
                else
                {
                    m_objBuffInfo.SetActive(false);

                    m_objItemInfo.SetActive(true);
                    m_txtItemDesc.text = data.desc;
                }

                 
                m_kIcon.SetData(data.quality, data.icon);
                m_objItem.SetActive(true);
                m_txtName.text = data.name;
                m_txtName.color = GameUtils.GetColorByQuality(data.quality);
                // The count is looked up by item id in the bag, so a shop good the player already
                // owns gets a use button instead of a buy button.
                var num = BagManager.Inst.GetItemDataCountBySid(data.id);
                
                if(num > 0)
                {
                    // 已经有
                    m_txtNum.text = Lang.get("Common_HasHad1", num);
                    m_btnUse.gameObject.SetActive(true);
                    m_btnBuyAndUse.gameObject.SetActive(false);
                    buyLimit.gameObject.SetActive(false);
                    m_txtLimit.text = "";

                }
                else
                {
                    if(m_Data != null)
                    {
                        // This is the only branch that shows the buy button, so whenever that
                        // button can be clicked, m_Config belongs to the row's current good.
                        m_Config = m_Data.Config;
                        // 没有
                        m_txtNum.text = "";
                        m_btnUse.gameObject.SetActive(false);
                        // If the good cannot be bought, the buy button is hidden and the buy-limit
                        // marker is shown in its place.
                        var isBuy = m_ShopData.IsAbleToBuy(m_Data.id);
                        m_btnBuyAndUse.gameObject.SetActive(isBuy);
                        buyLimit.gameObject.SetActive(!isBuy);
                        // The cost of one unit under the daily buy count is shown in red when it
                        // exceeds the player's Res_Rmb balance, and in white otherwise.
                        var cost = ShopModel.Instance.ShopDic[Def.ShopType.Mall].OnNeedToCost(m_Config.id, true, 1, ShopBoughtGoodsData.BuyTimesType.day);
                        m_txtCost.text = ColorTools.HandlerTextAddColor(cost > PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb) ? ColorTools.LabelColor_Red : ColorTools.Color_White, cost.ToString());

                        
                        if(m_Data.IsLimitBuy)
                        {
                            // Example: with a maximum of 5 and 2 purchases left the label reads
                            // 2/5; with none left it is cleared.
                            var limit = m_ShopData.MaxBuyCount(m_Data.id);
                            var lastCount = m_ShopData.CanBuyCount(m_Data.id);
                            if(lastCount > 0)
                            {
                                m_txtLimit.text = string.Format("{0}/{1}", lastCount , limit) ;
                            }
                            else
                            {
                                m_txtLimit.text = "";
                            }
                        }
                        else
                        {
                            m_txtLimit.text = "";
                        }
                    }
                    else
                    {
                        // A bag item that is no longer owned has nothing to buy, so the row is
                        // hidden.
                        Hide();
                        return;
                    }
                    
                }
            }

            /// <summary>
            /// Receives the buff queue entry for this row's buff id. A null entry means the boost
            /// is not running and hides the time label.
            /// </summary>
            public void OnTimer(MSGQueueItemData data)
            {
                if(data == null)
                {
                    m_txtBuffTime.gameObject.SetActive(false);
                    return;
                }

                m_txtBuffTime.gameObject.SetActive(true);
                m_txtBuffTime.text = TimeUtils.GetTimeDesc(data.LeftTime, 3);
            }

            public void Hide()
            {
                m_objItem.SetActive(false);
            }

            /// <summary>
            /// Forwards to the outer view with this row, so the parent can update just the row or
            /// rebuild the list.
            /// </summary>
            void OnBtnUseClick()
            {
                m_parent.OnBtnUseClick(this);
            }

            void OnBtnBuyAndUseClick()
            {
                m_parent.OnBtnBuyAndUseClick(this);
            }
        }
    }
}
