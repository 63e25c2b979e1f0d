/*
 * Runs the VIP level tab. It shows a selected VIP level and lets the player step through levels.
 * It fills privilege cards for that level and the next, lists the level's gift bag with prices,
 * and handles buying it. The constructor wires the buttons and loads two VIPItem prefabs
 * asynchronously. Init sets the starting level, and RefreshCheckVIPInfo redraws the label, arrow
 * buttons, gift bag and privileges. A purchase goes through a confirm popup and a local coin
 * check, then ShopModel's server call; only that call's success callback deducts coins and
 * redraws.
 */
using GameLib;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// VIP等级礼包
    /// </summary>
    public class VipView_Vip
    {
        private GameObject m_objWgt;
        private VIPView m_kVipView;
        
        
        Text mSelectVIPLV;
        AorButton mPreCheckBtn;
        AorButton mAftCheckBtn;
        Transform mPrivilegeRoot;
        Transform mGiftBagContent;
        Text mOriginPrice;
        Text mDiscountPrice;
        AorButton mPurchaseBtn;
        Text mPurchaseBtnWriting;

        AorButton mHelp;
        Transform mHelpRoot;
        AorButton mCloseHelp;

        AorButton mRechargeBtn;


        //当前需要查看的vip等级
        int mSelectCheckVIPLV;
        //vip等级Item
        private List<VIPItem> mItems = new List<VIPItem>();

        public VipView_Vip(Transform transform, VIPView kVipView)
        {
            m_objWgt = transform.gameObject;
            m_kVipView = kVipView;

            // Paths follow the tab prefab; Find returns null for a missing node, so each
            // GetComponent here depends on that layout.
            mSelectVIPLV = transform.Find("DownBounding/SelectVIPLV/Writing").GetComponent<Text>();
            mPreCheckBtn = transform.Find("DownBounding/PreCheckBtn").GetComponent<AorButton>();
            mAftCheckBtn =transform.Find("DownBounding/AftCheckBtn").GetComponent<AorButton>();
            mPrivilegeRoot = transform.Find("DownBounding/LeftBounding/PrivilegeView/Content");
            mGiftBagContent = transform.Find("DownBounding/RightBounding/GiftBagView/Content").transform;
            mOriginPrice = transform.Find("DownBounding/RightBounding/GiftBagView/OriginPrice/Writing").GetComponent<Text>();
            mDiscountPrice = transform.Find("DownBounding/RightBounding/GiftBagView/DiscountPrice/Writing").GetComponent<Text>();
            mPurchaseBtn = transform.Find("DownBounding/RightBounding/PurchaseBtn").GetComponent<AorButton>();
            mPurchaseBtnWriting = mPurchaseBtn.transform.Find("Writing").GetComponent<Text>(); 
            mGiftBagContent = transform.Find("DownBounding/RightBounding/GiftBagView/Content").transform;
            mPurchaseBtn = transform.Find("DownBounding/RightBounding/PurchaseBtn").GetComponent<AorButton>();
            mHelp = transform.Find("Help").GetComponent<AorButton>();
            mHelpRoot = transform.Find("HelpRoot");
            mCloseHelp = transform.Find("HelpRoot/mask").GetComponent<AorButton>();

            mRechargeBtn = UIUtils.GetChild<AorButton>(transform.gameObject, "RechargeBtn", true);
            mRechargeBtn.onClick.AddListener(OnRechargeBtn);
            
            // The arrow buttons move the selection by one and redraw; RefreshCheckBtnState hides
            // them at the ends, which keeps the selection within the stepping range.
            mPreCheckBtn.onClick.AddListener(OnPreCheckBtn);
            mAftCheckBtn.onClick.AddListener(OnNextCheckBtn);
            mPurchaseBtn.onClick.AddListener(OnPurchaseBtn);
            mHelp.onClick.AddListener(OpenHelpRoot);
            mCloseHelp.onClick.AddListener(CloseHelp);
           
            // Two items are loaded asynchronously. mItems fills in through the callback, so it may
            // have fewer than two entries when RefreshCheckVIPInfo runs; each item is filled when
            // it arrives.
            for (int i=0;i<2;i++)
            {
                ResourceTool.CreatObj("TSUprefabs/VIP/VIPItem",
                    (GameObject go) =>
                    {
                        // SetParent with worldPositionStays false keeps the prefab's local layout
                        // inside the privilege list; items join mItems in arrival order, which
                        // decides which card shows the selected level and which shows the next.
                        go.transform.SetParent(mPrivilegeRoot,false);
                        VIPItem viItem = go.GetComponent<VIPItem>();
                        mItems.Add(viItem);
                        RefreshPrivilege();
                    });
            }

        }

        /// <summary>
        /// 打开帮助
        /// </summary>
        void OpenHelpRoot()
        {
            mHelpRoot.gameObject.SetActive(true);
        }

        /// <summary>
        /// 关闭帮助
        /// </summary>
        void CloseHelp()
        {
            mHelpRoot.gameObject.SetActive(false);
        }

        /// <summary>
        /// 充值
        /// </summary>
        void OnRechargeBtn()
        {
            m_kVipView.ChangeTag();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // A player at or above MaxVIPLV starts on MaxVIPLV-1 so the card pair covers the top
            // two levels; for example, max 15 with VipLv 15 selects 14, and the cards show 14 and
            // 15.
            mSelectCheckVIPLV = PlayerModel.Inst.VipLv >= VIPModel.Inst.MaxVIPLV ? PlayerModel.Inst.VipLv-1 : PlayerModel.Inst.VipLv;
            RefreshCheckVIPInfo();
        }

        public void Show()
        {
            m_objWgt.SetActive(true);
        }

        public void Hide()
        {
            m_objWgt.SetActive(false);
        }

        void OnPreCheckBtn()
        {
            mSelectCheckVIPLV--;
            RefreshCheckVIPInfo();
        }

        void OnNextCheckBtn()
        {
            mSelectCheckVIPLV++;
            RefreshCheckVIPInfo();
        }

        void OnPurchaseBtn()
        {
            // Levels above the player's own cannot be bought here, and confirming the prompt
            // switches to recharge through OnRechargeBtn.
            if (mSelectCheckVIPLV > PlayerModel.Inst.VipLv)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("SignInItem_2"), Lang.get("Common_Title"), "",
                (object[] obj) =>
                {
                    OnRechargeBtn();
                }
                , null);
                return;
            }
            long giftBagID = VIPModel.Inst.GetBaseConfigBy(mSelectCheckVIPLV).GiftBag;
            ShopData shopData = ShopModel.Instance.ShopDic[Def.ShopType.VIP];
            ShopGoodsConfig selectShopGoodsConfig = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(giftBagID, null);
            ItemConfig kItemCfg = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(selectShopGoodsConfig.goodsId, null);
            int _Hadbuy = BagManager.Inst.GetItemDataCountBySid(selectShopGoodsConfig.goodsId);
            ResType _ResType = (ResType)selectShopGoodsConfig.priceType;
            // The charged price is the discounted one (second argument true) for one unit, the
            // same value RefreshGiftBag shows as the discount price.
            int _cost = shopData.OnNeedToCost(giftBagID, true, 1, ShopBoughtGoodsData.BuyTimesType.day);
            StringBuilder confirmInfo = new StringBuilder(Lang.get("VIP_Tip3"));
            long detailGoodId = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(giftBagID, null).goodsId;
            ItemData itemData = ItemData.GetNewItemData(detailGoodId, null);
            //抽取Config中的结果
            string[][] _Result = itemData.baseData.useResult;
            //链表的结果
            List<ItemData> resultItemDataS = BagManager.Inst.GetItemListForConfig(_Result);
            // Builds the confirm text as name*count entries joined by the lansign4 separator, with
            // no separator after the last entry.
            for (int i = 0; i < resultItemDataS.Count; i++)
            {
                confirmInfo.Append(resultItemDataS[i].name + "*" + resultItemDataS[i].count);
                if (i < resultItemDataS.Count - 1)
                {
                    confirmInfo.Append(Lang.get("lansign4"));
                }
            }
            PopViewManager.Instance.ShowPopView(confirmInfo.ToString(), Lang.get("Common_Sure"), "", Lang.get("Shop_Buy"), (object[] _ReturnArgs) =>
            {
                // Coins are checked when the player confirms the popup, not when it opens, and a
                // failed check ends the purchase before any server call.
                bool check = PlayerModel.Inst.CheckCoinEnough(_ResType, _cost, true, "");
                if (!check)
                {
                    return;
                }
                //在服务器处理购买
                ShopModel.Instance.OnShopBuyAndUse(Def.ShopType.VIP, (int)giftBagID, selectShopGoodsConfig.goodsId, 1, () =>
                {
                    //等操作成功后才扣除
                    PlayerModel.Inst.UseCoinResource(_ResType, _cost);
                    // Redrawing re-reads IsAbleToBuy and the prices, so the button and label
                    // reflect the completed purchase.
                    RefreshCheckVIPInfo();
                });
            },null,ResType.Res_Rmb, _cost);
        }

        /// <summary>
        /// 刷新主Panel
        /// </summary>
        public void RefreshCheckVIPInfo()
        {
            // Every refresh step reads mSelectCheckVIPLV, so callers change the selection before
            // calling this.
            mSelectVIPLV.text = "VIP  " + mSelectCheckVIPLV;
            RefreshCheckBtnState();
            RefreshGiftBag();
            RefreshPrivilege();
        }

        /// <summary>
        /// 刷新特权
        /// </summary>
        void RefreshPrivilege()
        {
            //VIP的特权的显示问题
            int vipOffset = 0;
            // At the top level with an odd MaxVIPLV, the pair shifts back one so both cards are
            // filled. For example, max 15 with selection 15 shows 14 and 15, while max 14 with
            // selection 14 shows 14 and hides the second card.
            if (mSelectCheckVIPLV == VIPModel.Inst.MaxVIPLV)
            {
                int remainder = VIPModel.Inst.MaxVIPLV % 2;
                if (remainder > 0)
                {
                    vipOffset = 1;
                }
            }
            for (int i = 0; i < mItems.Count; i++)
            {
                // Card i shows the selected level plus i minus the offset. A level past MaxVIPLV
                // hides the card, and InitData reactivates it once a valid level comes back.
                if(mSelectCheckVIPLV+i- vipOffset <= VIPModel.Inst.MaxVIPLV)
                {
                    mItems[i].InitData(VIPModel.Inst.GetBaseConfigBy(mSelectCheckVIPLV + i - vipOffset));
                }
                else
                {
                    mItems[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 刷新操作按钮状态
        /// </summary>
        void RefreshCheckBtnState()
        {
            // Previous hides at level 0, and next hides once selected+1 reaches MaxVIPLV, so
            // stepping stops at MaxVIPLV-1, whose card pair already includes the top level.
            mPreCheckBtn.gameObject.SetActive(mSelectCheckVIPLV <= 0 ? false : true);
            mAftCheckBtn.gameObject.SetActive(mSelectCheckVIPLV + 1 >= VIPModel.Inst.MaxVIPLV ? false : true);
        }

        void RefreshGiftBag()
        {

            long giftBagID = VIPModel.Inst.GetBaseConfigBy(mSelectCheckVIPLV).GiftBag;
            long detailGoodId = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(giftBagID, null).goodsId;
            ItemData itemData = ItemData.GetNewItemData(detailGoodId, null);
            //抽取Config中的结果
            string[][] _Result = itemData.baseData.useResult;
            //链表的结果
            List<ItemData> resultItemDataS = BagManager.Inst.GetItemListForConfig(_Result);

            // Old reward icons are cleared first, because each asynchronous prefab load below
            // appends one more child.
            UIUtils.ClearChildren(mGiftBagContent);

            for (int i = 0; i < resultItemDataS.Count; i++)
            {
                // tempIndex copies i so each callback reads its own reward; a C# for-loop variable
                // captured directly would be shared across all iterations.
                int tempIndex = i;
                ItemPref.LoadPref((GameObject go) =>
                {

                    if (this == null) return;
                    ItemPref _ItemPref = go.GetComponent<ItemPref>();
                    go.transform.localScale = Vector3.one * 0.75f;
                    _ItemPref.SetData(resultItemDataS[tempIndex], false);
                    _ItemPref.SetClick((GameObject obj) =>
                    {
                        // Card-type rewards open the role info panel for the matching RoleConfig,
                        // and other items open the item info panel at the icon's position.
                        if (resultItemDataS[tempIndex].GetBagType == ItemBagType.card)
                        {
                            RoleConfig _Role = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(resultItemDataS[tempIndex].sid);
                            ItemInfoModel.Inst.OpenPanel(_Role, _ItemPref.transform.position, true);
                        }
                        else
                        {
                            ItemInfoModel.Inst.OpenPanel(resultItemDataS[tempIndex], _ItemPref.transform.position);
                        }
                    });
                }, mGiftBagContent, ItemPref.ItemPrefType.prop);
            }
            // The original price passes false and the discount price passes true to OnNeedToCost,
            // both for one unit on the daily buy-times type.
            mOriginPrice.text = ShopModel.Instance.ShopDic[Def.ShopType.VIP].OnNeedToCost(giftBagID, false, 1, ShopBoughtGoodsData.BuyTimesType.day).ToString();
            mDiscountPrice.text = ShopModel.Instance.ShopDic[Def.ShopType.VIP].OnNeedToCost(giftBagID, true, 1, ShopBoughtGoodsData.BuyTimesType.day).ToString();
            bool buyAble = ShopModel.Instance.ShopDic[Def.ShopType.VIP].IsAbleToBuy(giftBagID, false, "");

            // A bag that cannot be bought grays the button and shows Shop_HasBuy; otherwise the
            // label reads Shop_Buy.
            mPurchaseBtn.SetGrayWithInteractable(!buyAble);
            mPurchaseBtnWriting.text = buyAble ? Lang.get("Shop_Buy"):Lang.get("Shop_HasBuy");
        }



    }
}
