/*
 * Lists the VIP gift bag of every VIP level, with purchasable bags first. OnAwake collects one
 * VipConfig for each level from 0 to MaxVIPLV. OnStart wires the close button, draws the list,
 * marks the VIP activity as seen and subscribes ShowPanel to VIP level changes. OnDestroy removes
 * that subscription. ShowPanel re-sorts the configs and rebuilds the scroll list, which calls
 * RefreshItem for each row. A row's buy button chooses between the recharge guide and a purchase.
 * A successful purchase deducts coins locally and redraws the list.
 */
using HonorCore.Config;
using HonorCore.Misc;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
namespace GameLib
{
	class VipGiftView : AorWindowBase
	{

        AorButton m_btnClose;
        MyScrollList _myScrollLiat;
        Transform m_parent;
        List<VipConfig> sortVipConfig;
        Transform m_Transform;
        ActivityShortInfo m_ActivityShortInfo;
        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = transform;
            _myScrollLiat = m_Transform.Find("Window#/Panel/DataList").GetComponent<MyScrollList>();

            sortVipConfig = new List<VipConfig>();
            // The bound is inclusive, so a MaxVIPLV of 10 yields 11 configs, levels 0 through 10.
            for (int i = 0; i <= VIPModel.Inst.MaxVIPLV; i++)
            {
                sortVipConfig.Add(VIPModel.Inst.GetBaseConfigBy(i));
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();

            UIUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
            ShowPanel() ;
            VIPModel.Inst.SetShowOverForActivity();

            Main.Inst.GlobalEvent.AddEvent(eName.VipLVChange, ShowPanel);
        }

        public void SetActivityShortInfo(ActivityShortInfo info)
        {
            m_ActivityShortInfo = info;
            // The object name becomes scriptName, "$" and sid; for example a script name "x" with
            // sid 7 gives "x$7".
            gameObject.name = m_ActivityShortInfo.scriptName + "$" + m_ActivityShortInfo.sid;
        }

        public void SetParent(Transform parent)
        {
            m_parent = parent;
            // With worldPositionStays false the view keeps its local layout under the new parent,
            // and its scale is then reset to one.
            transform.SetParent(m_parent, false);
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// The params signature lets the same method serve as the VipLVChange handler and as a
        /// plain call.
        /// </summary>
        void ShowPanel(params object[] args)
        {
            // The order is recomputed on every draw because a purchase or a level change alters
            // which bags can be bought.
            sortVipConfig.Sort((VipConfig leftConfig, VipConfig rightConfig)=>
                {
                    bool leftCanBuy = ShopModel.Instance.ShopDic[Def.ShopType.VIP].IsAbleToBuy(leftConfig.GiftBag);
                    bool rightCanBuy = ShopModel.Instance.ShopDic[Def.ShopType.VIP].IsAbleToBuy(rightConfig.GiftBag);
                    if (leftCanBuy != rightCanBuy)
                    {
                        if (leftCanBuy)
                        {
                            return -1;
                        }
                        else if(rightCanBuy)
                        {
                            return 1;
                        }
                    }

                    // Ties are ordered by ascending id. For example ids 3 and 5 give −2, so level
                    // 3 comes first.
                    return (int)(leftConfig.id - rightConfig.id);
                });

            _myScrollLiat.StartUpdataDragInfo(sortVipConfig.Count, RefreshItem, "TSUprefabs/VipGiftView/VipGiftViewItem");
          
        }

        void RefreshItem(Transform tran,int index)
		{
			VipConfig data = sortVipConfig[index];
			long giftBagID = data.GiftBag;
			ShopGoodsConfig giftBag = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(giftBagID);
			ItemConfig item = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(giftBag.goodsId);
			List<ItemData> items = BagManager.Inst.GetItemListForConfig(item.useResult);
			Transform itemsNode = tran.Find("Items");

            Transform tempNode = null;
			// Each row has five fixed slots named "1" to "5". With 3 items, slots 1 to 3 show and
			// 4 to 5 are hidden; items past the fifth are not shown.
			for (int j = 0; j < 5; j++)
			{
				tempNode = itemsNode.Find((j + 1).ToString());
				tempNode.gameObject.SetActive(j < items.Count);
				if (j < items.Count)
				{
                    ItemPref itemPref = tempNode.GetComponent<ItemPref>();
                    itemPref.SetData(items[j], true, true);
				}
			}

			//购买按钮
			tran.Find("Title/Text").GetComponent<Text>().text = Lang.get("Vip_Gift_Tip1", data.id);
			bool IsCanBuy = ShopModel.Instance.ShopDic[Def.ShopType.VIP].IsAbleToBuy(giftBagID);

            // The config id is compared against the player's VIP level. A bag above the player's
            // level gets a recharge label and button image instead of a buy label.
            bool lvEnough = PlayerModel.Inst.VipLv >= data.id;

			// A bag that can no longer be bought shows the Purchased mark and hides the buy
			// button.
			tran.Find("Purchased").gameObject.SetActive(!IsCanBuy);
            var btnBuy = tran.Find("SureBtn").GetComponent<AorButton>();

            var btnBuyImage = btnBuy.GetComponent<AorImage>();
            var btnBuyText = btnBuy.transform.Find("Text").GetComponent<Text>();
            btnBuyText.text = lvEnough ? Lang.get("Shop_Buy") : Lang.get("Common_Recharge");

            btnBuyImage.LoadImage("AtlasTest/Activity/Activity2_RGB", lvEnough ? "btn_4" : "btn_3");

			btnBuy.gameObject.SetActive(IsCanBuy);
			// Rows are reused as the list scrolls or is redrawn, so old handlers are cleared
			// before the new one is added.
			btnBuy.onClick.RemoveAllListeners();



		
			ResType _ResType = (ResType)giftBag.priceType;

            // The result of the call passing false is shown as the old, struck price; the default
            // call gives the current price that is displayed and charged.
            int _OldCost = ShopModel.Instance.ShopDic[Def.ShopType.VIP].OnNeedToCost(giftBagID, false);
            int _nowcost = ShopModel.Instance.ShopDic[Def.ShopType.VIP].OnNeedToCost(giftBagID);

			//未优惠前和现价
			Transform priceNode = btnBuy.transform.Find("Cost");
			Text priceText = priceNode.Find("now").GetComponent<Text>();

			Text cutPriceText = priceNode.Find("now/old").GetComponent<Text>();
			priceText.text = _nowcost + Lang.get(_ResType.ToString());
            cutPriceText.text = _OldCost.ToString();

			btnBuy.onClick.AddListener(() =>
            {
                // IsCanBuy and lvEnough were captured when the row was drawn; any later change is
                // picked up through the redraw that ShowPanel triggers.
                if (!IsCanBuy)
                {
                    return;
                }

                if (!lvEnough)
                {
                    FunctionGuide.Instance.GuideRecharge(false, ELoadType.Default, true);
                    return;

                }

                // The purchase stops if the player lacks enough of the bag's price resource.
                if (!PlayerModel.Inst.CheckCoinEnough(_ResType, _nowcost))
                {
                    return;
                }

                ShopModel.Instance.OnShopBuyAndUse(Def.ShopType.VIP, (int)giftBagID, giftBag.goodsId, 1,
                    () =>
                    {
                        // The current price is deducted locally only after the shop call succeeds,
                        // and ShowPanel then re-sorts the list so the bought bag moves down.
                        PlayerModel.Inst.UseCoinResource(_ResType, _nowcost);
                        ShowPanel();                     
                    });
              
            });
        }

        void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.VipGiftView);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // This removes the subscription added in OnStart, so a level change after the view is
            // destroyed no longer calls ShowPanel.
            Main.Inst.GlobalEvent.RemoveEvent(eName.VipLVChange, ShowPanel);
        }
    }

}
