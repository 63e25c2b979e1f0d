/*
 * Shows the MagicDragonHole shop. InitView requests shop info from the server through ShopModel
 * and rebuilds the list in the callback. The currency panel is filled at once, and again whenever
 * the global OnResUpdate event names this shop's currency. RefreshView sorts the goods and gives
 * their count to the scroll list, which calls RefreshItem per row; each row restarts a
 * once-per-second TimeDown countdown from the shop's remaining refresh time. When the countdown
 * passes zero, the shop is marked as allowed to refresh and InitView fetches again.
 */
using System;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    class MagicDragonHoleShopView : MonoSwitch
    {
        private Def.ShopType curShopType = Def.ShopType.MagicDragonHole;
        private ScrollRect scrollview;
        private MyScrollList scrollList;
        private List<ShopGoodsData> curGoodsList = new List<ShopGoodsData>();
        private AorText refreshText;

        private Transform window;

        private int m_remainRefreshTime;
        private string btnName;

        private Transform resShowTrans;


        /// <summary>
        /// Looked up on every access, so it follows ShopModel's current config for curShopType.
        /// </summary>
        private ShopConfig CurrShopConfig
        {
            get { return ShopModel.GetShopConfig(curShopType); }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            window = transform.Find("Window");
            scrollview = window.Find("scrollView").GetComponent<ScrollRect>();
            scrollList = scrollview.transform.GetComponent<MyScrollList>();
            refreshText = window.Find("AutoRefreshTime/Writing").GetComponent<AorText>();
            resShowTrans = window.Find("ShowResItem");
            // Registered here and removed in OnDestroy.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnResUpdate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            btnName = Lang.get("Shop_Buy");
            InitView();
        }

        public void InitView()
        {
            // The shop config's currency type, which selects the resource panel's icon and amount.
            ResType resType = (ResType)CurrShopConfig.useResType;
            string defResSpriteName = GameUtils.GetResSpriteNameByType_2(resType);

            ShopModel.Instance.OnGetShopInfoFromServer(curShopType, shop =>
            {
                RefreshView();
            });
            InitResItem(resShowTrans, resType);
        }

        private void OnResUpdate(params object[] _Args)
        {
            // _Args[0] must be a ResType; updates for other currencies are ignored.
            ResType resType = (ResType)_Args[0];
            ResType defResType = (ResType)CurrShopConfig.useResType;
            if (defResType == resType)
                InitResItem(resShowTrans, defResType);
        }

        List<ShopGoodsData> GetNeedList()
        {
            ShopData shopData = ShopModel.Instance.ShopDic[curShopType];
            List<ShopGoodsData> needList = new List<ShopGoodsData>();
            // A null shop entry yields an empty list, so the scroll list gets zero rows.
            if (shopData == null)
            {
                return needList;
            }

            // Returns the shop's own GoodsList, so the Sort in RefreshView reorders that list in
            // place.
            needList = shopData.GoodsList;
            return needList;
        }

        public void RefreshView()
        {
            curGoodsList = GetNeedList();

            curGoodsList.Sort(SortGoodsList);
            // The scroll list instantiates rows from this prefab path and calls RefreshItem for
            // each one.
            scrollList.StartUpdataDragInfo(curGoodsList.Count,
                RefreshItem,
                "TSUprefabs/ShopMallView/ShopGoodsItem");
        }

        public void RefreshItem(Transform itemTrans, int index)
        {
            ShopData shopData = ShopModel.Instance.ShopDic[curShopType];
            ShopGoodsData itemData = curGoodsList[index];
            ShopGoodsItem item = itemTrans.GetComponent<ShopGoodsItem>();
            item.RefreshItem(shopData, itemData, btnName);

            // Every row rereads the remaining time, removes the TimeDown and item timers and runs
            // both once directly; TimeDown re-registers itself, so the countdown restarts from the
            // fresh value.
            m_remainRefreshTime = shopData.OnGetRemainRefreshTime();
            TimerManager.RemoveTimer(TimeDown);

            TimerManager.RemoveTimer(item.OnTimer);

            TimeDown();
            item.OnTimer();
        }

        private void InitResItem(Transform resItem, ResType resType)
        {
            var rType = resType;
            // The currency enum value is used as the item id when fetching its icon.
            long _id = (int)resType;

            AorRawImage iconsp = resItem.transform.Find("Image").GetComponent<AorRawImage>();
            if (iconsp != null)
            {
                ItemData item = ItemData.GetNewItemData(_id, null, 1);
                iconsp.LoadImage(item.baseData.alphaIcon);
            }
            string str = "banner_number_01";
            AorImage backSp = resItem.transform.Find("back").GetComponent<AorImage>();
            backSp.LoadImage("Atlas/MainPage/RGBA/MainPageAtlas_RGBA", str, _bg =>
            {
                _bg.SetNativeSize();
            });
            AorText valueText = resItem.transform.Find("text_num").GetComponent<AorText>();
            // The player's current amount of this currency, passed through the number formatter.
            valueText.text = GameUtils.NumToFormatString(PlayerModel.Inst.GetCoinCount(resType));
        }

        /// <summary>
        /// Orders goods as limited-buy first, then those in rebate time, then hot ones, then
        /// ascending Config.sort; a limited item against a non-limited one returns -1, so the
        /// limited one comes first whatever their sort values.
        /// </summary>
        public int SortGoodsList(ShopGoodsData d1, ShopGoodsData d2)
        {
            if (d1.IsLimitBuy != d2.IsLimitBuy)
            {
                if (d1.IsLimitBuy == false)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            if (d1.IsInRebateLimitTime != d2.IsInRebateLimitTime)
            {
                if (d1.IsInRebateLimitTime == false)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            if (d1.hot != d2.hot)
            {
                if (d1.hot == false)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            // Subtraction gives ascending order: sort values 2 and 5 return -3, so 2 comes first.
            return d1.Config.sort - d2.Config.sort;
        }

        public void TimeDown()
        {
            // Unity's overloaded == makes a destroyed component equal null, so a tick after
            // destruction stops here.
            if (null == this)
            {
                return;
            }
            // Shows the value, then decrements: with 1 left it displays 1 and becomes 0; the next
            // tick displays 0 and becomes -1, which triggers the refresh.
            refreshText.text = Lang.get("Shop_NextRef") + TimeUtils.ConvertSecondSTo_h_m_s(m_remainRefreshTime--);
            if (m_remainRefreshTime < 0)
            {
                ShopModel.Instance.ShopDic[curShopType].OnAllowRefresh(true);
                InitView();
            }
            // Each tick schedules the next one second later.
            TimerManager.AddTimer(1f, TimeDown, true);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnResUpdate);
        }
    }
}
