/*
 * Fills one discounted first-week shop slot from a FirstWeekActivityConfig and wires its buy
 * button. SetPanel looks up the shop goods and shows the original and discounted prices.
 * RefreshBuy sets the sold-out marker and button state from the HalfPrice shop and the days since
 * player creation, and a successful purchase calls RefreshBuy again and notifies the first-week
 * task panel.
 */
using UnityEngine;
using HonorFore.App;
using UnityEngine.UI;
using HonorCore.Config;
using HonorFore.Game;
using HonorCore.Time;
namespace GameLib
{
    class FirstWeekShopPanel:MonoSwitch
    {
        private ItemPref itemShow;
        private Text nowPrice;
        private Text oldPrice;
        private Text timer;
        private Transform buyLimit;
        private AorButton buyBtn;
        private FirstWeekActivityConfig curConfig;
        public override void OnAwake()
        {
            base.OnAwake();
            // Requires children named BagItem, NowPrice, OldPrice, Timer, BuyLimit and BuyBtn
            // carrying these components. A missing one makes this throw.
            itemShow = transform.Find("BagItem").GetComponent<ItemPref>();
            nowPrice = transform.Find("NowPrice").GetComponent<Text>();
            oldPrice = transform.Find("OldPrice").GetComponent<Text>();
            timer = transform.Find("Timer").GetComponent<Text>();
            buyLimit = transform.Find("BuyLimit");
            buyBtn = transform.Find("BuyBtn").GetComponent<AorButton>();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }
        public void SetPanel(FirstWeekActivityConfig config)
        {
            curConfig = config;
            ShopGoodsConfig shopConfig = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(curConfig.goodsId);
            itemShow.SetData(shopConfig,true);
            ResType costResType = (ResType)shopConfig.priceType;
            oldPrice.text = Lang.get("Shop_OldPrice", shopConfig.price[0] + Lang.get(costResType.ToString()));
            // The discounted price is truncated to an int: price 200 at discount 0.5 gives 100,
            // and price 199 gives 99 from 99.5. The same value is shown and deducted on purchase.
            int nowP = (int)(shopConfig.price[0] * shopConfig.Discount);
            nowPrice.text = Lang.get("Shop_NowPrice", nowP + Lang.get(costResType.ToString()));
            RefreshBuy(config.goodsId,costResType,nowP);
        }
        private void RefreshBuy(long goodsid, ResType priceType,int price)
        {
            bool canBuy = ShopModel.Instance.ShopDic[Def.ShopType.HalfPrice].IsAbleToBuy(goodsid);
            int curDay = CommonModel.Inst.GetCreatPlayerPassDay();
            // The activity is running when startTime < curDay <= endTime. With startTime 0 and
            // endTime 3, days 1 to 3 count and day 0 does not.
            bool inTime = curConfig.startTime < curDay && curConfig.endTime >= curDay;
            buyLimit.gameObject.SetActive(!canBuy);
            buyBtn.SetGray(!canBuy|| !inTime);
            // A new event replaces the old listeners, so repeated refreshes leave a single
            // handler.
            buyBtn.onClick = new Button.ButtonClickedEvent();
            buyBtn.onClick.AddListener(() =>
            {
                // On click, the checks run again with messages: first the purchase limit (passing
                // true to IsAbleToBuy), then the day window using the curDay read at refresh, then
                // the coin balance.
                if(!ShopModel.Instance.ShopDic[Def.ShopType.HalfPrice].IsAbleToBuy(goodsid, true))
                {
                    return;
                }
                if (curConfig.startTime >= curDay)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FirstWeek_Activity_UnStart"));
                    return;
                }
                else if (curConfig.endTime < curDay)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FirstWeek_Activity_End"));
                    return;
                }
                if(!PlayerModel.Inst.CheckCoinEnough(priceType, price))
                {
                    return;
                }
                ShopModel.Instance.OnShopBuy(Def.ShopType.HalfPrice, (int)goodsid, 1, () =>
                {
                    // On success, the coins are deducted locally, the slot is redrawn and the task
                    // panel is told to refresh.
                    PlayerModel.Inst.UseCoinResource(priceType, price);
                    RefreshBuy(goodsid, priceType, price);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFirstWeeksTaskPanel);
                });

            });
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
