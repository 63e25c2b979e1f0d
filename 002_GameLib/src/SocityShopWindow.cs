/*
 * Runs the sociaty shop window, which has two tabs: tab 0 shows the ArmyGroup shop and tab 1 the
 * TownSpecialty shop. Tab 1 is refused while the sociaty join cooldown is still running. Each shop
 * change asks ShopModel for server data, and then RefreshView sorts the goods and fills the scroll
 * list. Refreshing each row restarts a countdown, TimeDown, that ticks once a second; when it runs
 * out it allows a shop refresh and reloads through InitView. The currency display at the top
 * follows OnResUpdate events, which are registered in OnAwake and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using HonorCore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.Asset;
using HonorFore.App;
using HonorCore.Enent;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Utils;
using UnityEngine.UI;
using GameLib;

namespace GameLib
{
    public class SocityShopWindow :AorWindowBase
    {
        private AorButton m_close;
        
        private ScrollRect scrollview;
        private MyScrollList scrollList;
        private AorText refreshText;//自动刷新时间

        private Transform window;

        private ResType myResType = ResType.Res_SociatyCoin;
        private Transform resShowTrans;
        private AorRawImage mBG;
        private PageTagManager pageTag;

        /// <summary>
        /// Chooses the shop for CurrShopConfig, the ShopDic lookups and server requests; it starts
        /// as ArmyGroup, matching tab 0.
        /// </summary>
        private Def.ShopType curShopType = Def.ShopType.ArmyGroup;
        // 商店配置
        private ShopConfig CurrShopConfig
        { get { return ShopModel.GetShopConfig(curShopType); } }

        private int m_remainRefreshTime;//自动刷新剩余时间 以秒为单位
        private string btnName;
        
        private List<ShopGoodsData> curGoodsList = new List<ShopGoodsData>();

        private AorText mTittle;	//标题
        
        public override void OnAwake()
        {
            base.OnAwake();

            window = transform.Find("Window");
            mBG = window.Find("Background").GetComponent<AorRawImage>();
            m_close = window.Find("Background/closeBtn/close").GetComponent<AorButton>();

            scrollview = window.Find("scrollView").GetComponent<ScrollRect>();
            scrollList = scrollview.transform.GetComponent<MyScrollList>();

            refreshText = window.Find("AutoRefreshTime/Writing").GetComponent<AorText>();
            mTittle = window.Find("Background/Txt_Title").GetComponent<AorText>();
            

            pageTag = window.Find("PageTagPref").GetComponent<PageTagManager>();
            
            resShowTrans = transform.Find("ShowResItem");
            // Removed again in OnDestroy.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnResUpdate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            
            
            mBG.LoadImage("Texture/Common/bg_common_01");
            m_close.onClick.AddListener(Close);

            btnName = Lang.get("Shop_Buy");
            pageTag.needInitCallBack = true;
            // Two tabs with empty labels, each given an unselected and a selected icon;
            // OnTypeClick receives the clicked tab index.
            pageTag.InitData(new List<string>() { "", "" }
                , new List<string>()
                {
                    GameUtils.GetTagIconName(NewTagIconType.Resource, TagState.UnSelect),
                    GameUtils.GetTagIconName(NewTagIconType.Friend, TagState.UnSelect)
                }
                , new List<string>()
                {
                    GameUtils.GetTagIconName(NewTagIconType.Resource, TagState.Select),
                    GameUtils.GetTagIconName(NewTagIconType.Friend, TagState.Select),
                }, OnTypeClick, null, new Vector2(0, -108), 0, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
            
            // Loads the starting shop, ArmyGroup, before any tab is clicked.
            InitView();
        }


        private void OnTypeClick(int index, GameObject nowTag, GameObject oldTag)
        {

            if (index == 1)
            {
                // Remaining cooldown = JoinCDTime - (now - QuitTime). For example, JoinCDTime 3600
                // with 1000 elapsed since quitting gives 2600, which is above 0, so the tab is
                // refused.
                long time = SociatySystemModel.Inst.MySociatyData.JoinCDTime -
                            (TimeKit.GetNowUnixTime() - SociatySystemModel.Inst.MySociatyData.QuitTime);


                if (time > 0)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_0") + " " + TimeUtils.GetTimeDesc(time, 3), 0.5f, 0, false);
                    
                    // Switches back to tab 0 and returns before the shop type changes.
                    pageTag.TagClick(0);
                    return;
                }
            }
            
            if (index == 0)
            {
                mTittle.text = Lang.get("SociatyShopWindow_2");
                curShopType = Def.ShopType.ArmyGroup;
            }
            else if (index == 1)
            {
                mTittle.text = Lang.get("SociatyShopWindow_3");
                curShopType = Def.ShopType.TownSpecialty;
            }
            
            // Every accepted tab switch asks the server again, and the list is redrawn in the
            // callback.
            ShopModel.Instance.OnGetShopInfoFromServer(curShopType, shop =>
            {
                RefreshView();
            });
        }

        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyShopWindow);
        }

        private void InitView()
        {
            ResType resType = (ResType) CurrShopConfig.useResType;

            string resName = GameUtils.GetResSpriteNameByType_2(resType);
            ShopModel.Instance.OnGetShopInfoFromServer(curShopType, shop =>
            {
                RefreshView();
            });

            ItemConfig itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long) resType);
            // The currency display uses the current shop config's resource type.
            InitResItem(resShowTrans,resType);
        }


        private void OnResUpdate(params object[] _Args)
        {

            // _Args[0] must be a ResType; the display is redrawn only when it is the current
            // shop's currency.
            ResType resType = (ResType) _Args[0];


            ResType nowResType = (ResType) CurrShopConfig.useResType;

            if (nowResType == resType)
            {
                myResType = nowResType;
                InitResItem(resShowTrans, resType);
            }
        }

        private List<ShopGoodsData> GetNeedList()
        {
            ShopData shopData = ShopModel.Instance.ShopDic[curShopType];
            List<ShopGoodsData> needList = new List<ShopGoodsData>();
            
            if (shopData == null)
            {
                return needList;
            }

            // This is the shop's own list object, not a copy, so the sort in RefreshView reorders
            // shopData.GoodsList itself.
            needList = shopData.GoodsList;
            return needList;
        }

        //显示道具数据初始化
        public void RefreshView()
        {
            curGoodsList = GetNeedList();
            curGoodsList.Sort(SortGoodsList);
            scrollList.StartUpdataDragInfo(curGoodsList.Count, RefreshItem, "TSUprefabs/ShopMallView/ShopGoodsItem");
        }

        public void RefreshItem(Transform itemTrans, int index)
        {
            ShopData shopData = ShopModel.Instance.ShopDic[curShopType];
            ShopGoodsData _CurShopGoodsData = curGoodsList[index] as ShopGoodsData;

            ShopGoodsItem _CurShopGoodsItem = itemTrans.GetComponent<ShopGoodsItem>();

            _CurShopGoodsItem.RefreshItem(shopData, _CurShopGoodsData, btnName);
            // The countdown is reset from the shop data each time a row is refreshed.
            m_remainRefreshTime = shopData.OnGetRemainRefreshTime();
            
            // Both timers are removed before TimeDown and OnTimer run again, and each of those
            // calls registers itself again, so each refresh restarts the countdown.
            TimerManager.RemoveTimer(TimeDown);
            TimerManager.RemoveTimer( _CurShopGoodsItem.OnTimer);
 
            TimeDown();
            _CurShopGoodsItem.OnTimer();
        }

        public int SortGoodsList(ShopGoodsData d1,ShopGoodsData d2)
        {
            // Order: limit-buy goods first, then goods inside a rebate period, then hot goods,
            // then ascending Config.sort. For example, sort 3 against 7 returns -4, so the 3 comes
            // first.
            if (d1.IsLimitBuy != d2.IsLimitBuy)
            {
                return d1.IsLimitBuy ? -1 : 1;
            }

            if (d1.IsInRebateLimitTime != d2.IsInRebateLimitTime)
            {
                return d1.IsInRebateLimitTime ? -1 : 1;
            }

            if (d1.hot != d2.hot)
            {
                return d1.hot ? -1 : 1;
            }
            
            return d1.Config.sort - d2.Config.sort;
        }

        public void TimeDown()
        {
            // Unity's overloaded null test stops the ticks once the window has been destroyed.
            if (null == this)
            {
                return;
            }
             StringBuilder sb = new StringBuilder(Lang.get("Shop_NextRef"));
             // Post-decrement shows the current value and then lowers it: showing 0 leaves -1,
             // which triggers the refresh below.
             sb.Append(TimeUtils.ConvertSecondSTo_h_m_s(m_remainRefreshTime--));
             refreshText.text = sb.ToString();
             if (m_remainRefreshTime < 0)
             {
                 // The shop is marked as allowed to refresh, then InitView fetches the shop again.
                 ShopModel.Instance.ShopDic[curShopType].OnAllowRefresh();
                 InitView();
             }
         
             // Re-registers itself so the countdown advances by one every tick.
             TimerManager.AddTimer(1, TimeDown, true);
            
        }
        
        private void InitResItem(Transform resItem,ResType resType)
        {
            ResType _ResType = resType;
            // The icon comes from a fixed item id, not from the resType argument; only the count
            // below depends on resType.
            long itemId = 90107;
            AorRawImage model = resItem.transform.Find("Image").GetComponent<AorRawImage>();

            if (model != null)
            {
                ItemData baseItemData = ItemData.GetNewItemData(itemId);
                model.LoadImage(baseItemData.baseData.alphaIcon);
            }
            
            string bg = "banner_number_01";
            AorImage _AorImage = resItem.transform.Find("back").GetComponent<AorImage>();
  
            // The background is resized to its native size once the sprite has loaded.
            _AorImage.LoadImage("Atlas/MainPage/RGBA/MainPageAtlas_RGBA", bg, _bg => { _bg.SetNativeSize(); });


            AorText _Count = resItem.transform.Find("text_num").GetComponent<AorText>();
            
            _Count.text = GameUtils.NumToFormatString(PlayerModel.Inst.GetCoinCount(resType));
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnResUpdate);
        }
    }
}
