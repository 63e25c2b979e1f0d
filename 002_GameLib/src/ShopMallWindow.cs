/*
 * Window that lists one shop's goods, where the shop is whatever ShopMallModel.Inst.currShopType
 * names at the moment of each read. OnAwake caches child UI pieces by path. OnStart builds one
 * page tag per entry of the shop config's showTagType, picks an initial goods type, subscribes
 * RefreshShow to two global events (removed again in OnDestroy), and clicks the tag at initIndex.
 * Tag clicks and InitView set currType and call RefreshView, which filters the goods by that type,
 * sorts them, and gives the count plus RefreshItem to the scroll list. RefreshItem binds each row
 * and restarts the TimeDown countdown.
 */
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class ShopMallWindow : AorWindowBase
    {
        AorButton m_close;
        private ScrollRect scrollview;
        private MyScrollList scrollList;
        private PageTagManager PageTagManager;
        private Text refreshText;

        private Transform window;
        private Transform ResTans;

        /// <summary>
        /// This is read fresh from the shared model each time, so every lookup targets whichever
        /// shop type the model holds at that moment.
        /// </summary>
        private Def.ShopType shopType
        {
            get { return ShopMallModel.Inst.currShopType; }
        }

        private ShopConfig CurrShopConfig
        {
            get
            {
                return ShopModel.GetShopConfig(shopType);
            }
        }

        private AorWindowBase m_aorWinBase;

        public override void OnAwake()
        {
            base.OnAwake();
            // These paths must match the prefab hierarchy; if a child is missing, Find returns
            // null and the chained GetComponent call throws.
            window = transform.Find("Window");
            m_close = transform.Find("Window/Background/closeBtn/close").GetComponent<AorButton>();
            scrollview = window.Find("scrollView").GetComponent<ScrollRect>();
            scrollList = scrollview.transform.GetComponent<MyScrollList>();
            PageTagManager = window.Find("RightPageTagPref").GetComponent<PageTagManager>();
            refreshText = window.Find("AutoRefreshTime/Writing").GetComponent<Text>();
            ResTans = window.Find("ResShow");
            coinCount = ResTans.Find("Text").GetComponent<Text>();
            resIcon = ResTans.Find("ResIcon").GetComponent<AorImage>();
            _txt_Title = transform.Find("Window/Background/Txt_Title").GetComponent<AorText>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            m_aorWinBase = base.transform.GetComponent<AorWindowBase>();
            // StartArgs[0] is unboxed straight to int, so it must hold a boxed int. With no args,
            // initIndex stays 0 and the first tag is clicked.
            if (m_aorWinBase.StartArgs != null && m_aorWinBase.StartArgs.Length > 0)
            {
                initIndex = (int)m_aorWinBase.StartArgs[0];
            }
            UIUtils.JustAddOneButtonEvent(m_close, Close);
            btnName = Lang.get("Shop_Buy");
            List<string> tagNames = new List<string>();
            ShowGoodsTypelist = new List<ShopGoodsType>();
            int[] array = CurrShopConfig.showTagType;
            // The title uses the first configured tag type, so showTagType needs at least one
            // entry here.
            _txt_Title.text = Lang.get("Mall_Goods_Type_" + array[0]);
            // Tags get empty labels, and ShowGoodsTypelist is filled in the same order as
            // showTagType, so a tag index maps directly to a goods type in RespondClick.
            for (int i = 0; i < array.Length; i++)
            {
                tagNames.Add("");
                ShowGoodsTypelist.Add((ShopGoodsType)array[i]);
            }
            List<string> tagIcons = new List<string>
            {
                GameUtils.GetTagIconName(NewTagIconType.Goods, TagState.UnSelect),
                GameUtils.GetTagIconName(NewTagIconType.ResourceTechnology, TagState.UnSelect),
                GameUtils.GetTagIconName(NewTagIconType.War, TagState.UnSelect),
                GameUtils.GetTagIconName(NewTagIconType.Other_2, TagState.UnSelect),
                GameUtils.GetTagIconName(NewTagIconType.Gain, TagState.UnSelect),
            };
            List<string> selectTagIcons = new List<string>
            {
                GameUtils.GetTagIconName(NewTagIconType.Goods, TagState.Select),
                GameUtils.GetTagIconName(NewTagIconType.ResourceTechnology, TagState.Select),
                GameUtils.GetTagIconName(NewTagIconType.War, TagState.Select),
                GameUtils.GetTagIconName(NewTagIconType.Other_2, TagState.Select),
                GameUtils.GetTagIconName(NewTagIconType.Gain, TagState.Select),
            };
            PageTagManager.InitData(tagNames, tagIcons, selectTagIcons, RespondClick, null, new Vector2(1.5f, -100f));
            SetDifferentShow();
            // With no configured types, everything is shown under ShopGoodsType.All.
            if (ShowGoodsTypelist.Count == 0)
                InitView(ShopGoodsType.All);
            else
                InitView(ShowGoodsTypelist[0]);
            // Both events lead to RefreshShow. OnDestroy removes the same pair, so additions and
            // removals must stay matched.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.OnResBuyUsePanelClose, RefreshShow);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshShopViewForServerData, RefreshShow);
            PageTagManager.TagClick(initIndex);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnResBuyUsePanelClose, RefreshShow);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshShopViewForServerData, RefreshShow);
        }

        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ShopMallWindow);
        }

        /// <summary>
        /// index addresses both showTagType and ShowGoodsTypelist, which OnStart filled in the same
        /// order.
        /// </summary>
        private void RespondClick(int index, GameObject current, GameObject last)
        {
            _txt_Title.text = Lang.get("Mall_Goods_Type_" + CurrShopConfig.showTagType[index]);
            currType = ShowGoodsTypelist[index];
            RefreshView();
        }

        private void InitView(ShopGoodsType type)
        {
            currType = type;
            // RefreshView runs inside the callback once shop data is available. The shop argument
            // is unused, because GetNeedList rereads ShopDic.
            ShopModel.Instance.CheckAndGetShopInfo(shopType, delegate (ShopData shop)
            {
                RefreshView();
            });
        }

        private List<ShopGoodsData> GetNeedList()
        {
            ShopData data = ShopModel.Instance.ShopDic[shopType];
            List<ShopGoodsData> needList = new List<ShopGoodsData>();
            // A null entry for this shop yields an empty list, so the scroll list shows nothing.
            if (null == data)
            {
                return needList;
            }
            if (ShopGoodsType.All == currType)
            {
                // For All, the shop's own GoodsList is returned rather than a copy, so the
                // callers' Sort reorders that list in place.
                needList = data.GoodsList;
            }
            else
            {
                // An item matches when any value in its config showType equals currType. For
                // example, showType {1, 3} appears under types 1 and 3. FindAll builds a new list.
                needList = data.GoodsList.FindAll(
                    delegate (ShopGoodsData _data)
                    {
                        if (null == _data)
                        {
                            return false;
                        }
                        for (int i = 0; i < _data.Config.showType.Length; i++)
                        {
                            if (_data.Config.showType[i] == (int)currType)
                            {
                                return true;
                            }
                        }
                        return false;
                    });
            }
            return needList;
        }

        private List<ShopGoodsData> currGoodsList = new List<ShopGoodsData>();

        /// <summary>
        /// The args are ignored. Unlike RefreshView, this keeps the existing scroll setup and only
        /// asks the list to redraw currGoodsList.Count items after the data check.
        /// </summary>
        public void RefreshShow(params object[] args)
        {
            ShopModel.Instance.CheckAndGetShopInfo(shopType, delegate (ShopData shop)
            {
                currGoodsList = GetNeedList();
                currGoodsList.Sort(SortGoodsList);
                scrollList.RefreshAllShowItem(currGoodsList.Count);
            });
        }

        public void RefreshView()
        {
            currGoodsList = GetNeedList();
            currGoodsList.Sort(SortGoodsList);
            // RefreshItem is passed as the per-row callback and receives an index into
            // currGoodsList as it stood after this sort.
            scrollList.StartUpdataDragInfo(currGoodsList.Count, RefreshItem, ShopMallModel.Inst.ItemPrefPath);
        }

        /// <summary>
        /// Every row bind reloads the shop's remaining refresh time and restarts both countdowns.
        /// The timers are removed first so a bind never stacks a second copy, since TimeDown
        /// re-adds itself each tick.
        /// </summary>
        public void RefreshItem(Transform itemTrans, int index)
        {
            ShopData data = ShopModel.Instance.ShopDic[shopType];
            ShopGoodsData goodsData = currGoodsList[index];
            var item = itemTrans.GetComponent<ShopGoodsItem>();
            item.RefreshItem(data, goodsData, btnName);
            m_remainRefreshTime = data.OnGetRemainRefreshTime();
            TimerManager.RemoveTimer(TimeDown);
            TimerManager.RemoveTimer(item.OnTimer);
            TimeDown();
            item.OnTimer();
        }

        /// <summary>
        /// Order is: limited-buy items first, then items in rebate time, then hot items, then
        /// ascending Config.sort. Each flag test returns -1 when only d1 has the flag. For example,
        /// two hot items with neither other flag and sort values 5 and 2 give 5 - 2 = 3, so the
        /// sort-2 item comes first.
        /// </summary>
        public int SortGoodsList(ShopGoodsData d1, ShopGoodsData d2)
        {
            if (d1.IsLimitBuy != d2.IsLimitBuy)
            {
                if (!d1.IsLimitBuy)
                {
                    return 1;
                }
                return -1;
            }
            if (d1.IsInRebateLimitTime != d2.IsInRebateLimitTime)
            {
                if (!d1.IsInRebateLimitTime)
                {
                    return 1;
                }
                return -1;
            }
            if (d1.hot != d2.hot)
            {
                if (!d1.hot)
                {
                    return 1;
                }
                return -1;
            }
            return d1.Config.sort - d2.Config.sort;
        }

        private int m_remainRefreshTime;
        private string btnName;

        public void SetDifferentShow()
        {
            // The resource icon and coin count appear only for the ArmyGroup shop, using the
            // currency from the config's useResType.
            ResTans.gameObject.SetActive(shopType == Def.ShopType.ArmyGroup);
            if (shopType == Def.ShopType.ArmyGroup)
            {
                ResType useResType = (ResType)CurrShopConfig.useResType;
                string iconName = GameUtils.GetResSpriteNameByType_2(useResType);
                resIcon.LoadImage("Atlas/Common/RGB/Common_RGB", iconName);
                coinCount.text = PlayerModel.Inst.GetCoinCount(useResType).ToString();
            }
        }
        private List<ShopGoodsType> ShowGoodsTypelist;
        private AorText _txt_Title;
        private AorImage resIcon;
        private Text coinCount;

        private ShopGoodsType currType;

        private int initIndex;

        public void TimeDown()
        {
            // Unity's overloaded equality treats a destroyed component as null, so a tick that
            // arrives after the window is gone does nothing.
            if (null == this)
            {
                return;
            }
            // The text shows the value before the decrement: with 3 left, it shows 3 and the field
            // becomes 2. Once the value drops below 0, the shop is marked refreshable and InitView
            // reloads the data and the list.
            refreshText.text = Lang.get("Shop_NextRef") + TimeUtils.ConvertSecondSTo_h_m_s(m_remainRefreshTime--);
            if (m_remainRefreshTime < 0)
            {
                ShopModel.Instance.ShopDic[shopType].OnAllowRefresh(true);
                InitView(currType);
            }
            // Each tick re-registers itself once for one second later, so this runs until
            // something removes TimeDown from TimerManager.
            TimerManager.AddTimer(1f, TimeDown, true);
        }

        /// <summary>
        /// Linear scan that returns the first entry whose SID equals buffId, or null when nothing
        /// matches or the list is empty.
        /// </summary>
        private MSGQueueItemData GetItemByBuffId(long buffId, List<MSGQueueItemData> dataList)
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

    }
}
