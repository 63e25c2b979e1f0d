/*
 * Runs the resource purchase and use window. A left tag bar holds an overview tag plus one tag per
 * resource type in m_nShowType, and switches between a list of ResAllItem overview rows and a list
 * of ResUseBuyItem rows for the chosen type. OnStart binds the UI and starts an asynchronous load
 * of the row prefab; the load callback opens the tag bar on the type given as start argument and
 * registers the refresh events and a one-second timer, which OnDestroy removes. Tag changes call
 * UpdateView to rebuild one of the two lists, while ShowStuffUpIcon marks the tags and overview
 * rows whose resource has a running boost in the buff queue. Use and buy clicks from rows come
 * back here, go through PropUseManager, and then refresh the row or the list.
 */
using System.Collections.Generic;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using UnityEngine;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore;
using System;
using System.Linq;




namespace GameLib
{
    public partial class ResBuyUseView : AorWindowBase
    {
        /// <summary>
        /// Row prefab from the asynchronous load; UpdateRes clones it to add rows, so rows can only
        /// be built once the load has finished.
        /// </summary>
        GameObject m_objItemTempFab;
        GameObject m_objTitle_1;
        /// <summary>
        /// Pool of list rows reused across tabs; rows beyond the current count are hidden, not
        /// destroyed.
        /// </summary>
        List<ResUseBuyItem> m_dataList = new List<ResUseBuyItem>();
        GameObject m_objRes;
        ScrollRect mScrollRect;

        AorButton m_btnClose;
        PageTagManager m_kPageTagManager;
        /// <summary>
        /// Mall goods of the resource kind, read once in OnStart and filtered per type by
        /// GetGoodsListWithResType.
        /// </summary>
        List<ShopGoodsData> m_nGoodsList = null;

        RichGrid m_kRichGrid;

        GameObject m_objAll;
        GameObject m_objAllItem;
        GameObject m_objAllItemParent;


        /// <summary>
        /// Overview rows, one per entry of m_nShowType and in the same order, so index i also
        /// indexes m_bSpeedUp.
        /// </summary>
        List<ResAllItem> m_kAllItemList = new List<ResAllItem>();
        /// <summary>
        /// Selected tag: 0 is the overview, and 1 to 4 select m_nShowType[index - 1].
        /// </summary>
        int m_nShowTypeIndex = 0;

        List<ResType> m_nShowType = new List<ResType>() { ResType.Res_Forage, ResType.Res_Wood, ResType.Res_Mineral, ResType.Res_Iron};

        /// <summary>
        /// Boost state for each entry of m_nShowType, rebuilt by ShowStuffUpIcon.
        /// </summary>
        List<bool> m_bSpeedUp = new List<bool>() { false, false, false, false};

        /// <summary>
        /// Boost marker under each resource tag, keyed by resource type.
        /// </summary>
        Dictionary<ResType, GameObject> m_stuffIcon = new Dictionary<ResType, GameObject>();

        /// <summary>
        /// Only meaningful while a resource tag is selected: for example, index 2 gives
        /// m_nShowType[1], Res_Wood. Index 0 has no type, and UpdateView sends it to UpdateAll
        /// before this is read.
        /// </summary>
        ResType m_nNowShowType
        {
            get
            {
                return m_nShowType[m_nShowTypeIndex - 1];
            }
        }


// 帮助按钮

        AorButton m_btnHelp;
        AorImage m_imgHelp;

        AorButton m_btnHelpHide;
        GameObject m_objHelpContent;





        protected override void OnStart()
        {
            base.OnStart();
            m_kRichGrid = UIUtils.GetChild<RichGrid>(gameObject, "root/Res/Scroll/VisableView/Grid");
            m_kRichGrid.sorting = RichGrid.Sorting.Alphabetic;
            m_btnClose = UIUtils.GetChild<AorButton>(gameObject, "root/closeBtn");

            m_objTitle_1 = UIUtils.GetChild(gameObject, "root/Res/Scroll/VisableView/Grid/A_Title_1");
            m_kPageTagManager = UIUtils.GetChild<PageTagManager>(gameObject, "root/LeftPageTagPref");

            m_objRes = UIUtils.GetChild(gameObject, "root/Res");
            mScrollRect = UIUtils.GetChild<ScrollRect>(m_objRes, "Scroll");
            m_btnClose.onClick.AddListener(CloseView);
            // Besides closing the window, the close button dispatches a panel-close event on the
            // global event object.
            m_btnClose.onClick.AddListener(()=>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnResBuyUsePanelClose);
            });
            m_nGoodsList = ShopModel.Instance.GetGoodsList(Def.ShopType.Mall, ShopGoodsType.Res);


            m_objHelpContent = UIUtils.GetChild(gameObject, "HelpContent");
            m_btnHelp = UIUtils.GetChild<AorButton>(gameObject, "root/titlePanel/Btn_Help");
            m_btnHelp.onClick.AddListener(ShowHelpContent);

            // The help panel root is itself a button, so a click anywhere on it hides it again.
            m_btnHelpHide = UIUtils.GetChild<AorButton>(gameObject, "HelpContent");
            m_btnHelpHide.onClick.AddListener(HideHelpContent);

            m_objAll = UIUtils.GetChild(gameObject, "root/All");
            m_objAllItemParent = UIUtils.GetChild(m_objAll, "Scroll/Grid");
            m_objAllItem = UIUtils.GetChild(m_objAllItemParent, "Item");

            InitLoadResBuyUseViewItem();
        }

        void InitLoadResBuyUseViewItem()
        {
            // The callback may run after the window has been destroyed; the Unity null check on
            // this and the check on the loaded object keep it from touching the UI then.
            AorLoadObj("TSUprefabs/ResBuyUseView/ResBuyUseView_Item", (obj) =>
            {
                if(this == null || null == obj)
                {
                    return ;
                }
                m_objItemTempFab = obj as GameObject;

                m_kPageTagManager.needInitCallBack = true;
                m_kPageTagManager.IconAtlasPath = "Atlas/ResBuyUseViewAtlas/RGB/ResBuyUseViewAtlas_RGB";
                m_kPageTagManager.IconAtlasMatPath = "Atlas/ResBuyUseViewAtlas/RGB/ResBuyUseViewAtlasRGBMat";

                // The start argument picks the initially selected tag; with no argument the
                // overview tag 0 opens.
                int nShowViewType = 0;
                var param = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ResBuyUseView);
                if (param != null)
                {
                    // The start argument is a ResType, offset by the overview tag; an unknown type
                    // gives 0.
                    nShowViewType = m_nShowType.IndexOf((ResType)param[0]) + 1;
                }

                if (nShowViewType < 0)
                {
                    nShowViewType = 0;
                }

                // Tag names and both icon lists have five entries each: the overview tag followed
                // by one per resource type.
                m_kPageTagManager.InitData(tagNameList(), tagIconList(false), tagIconList(true), OnTagChange, null
                              , new Vector2(0, -100),
                              nShowViewType, false, 
                    "Atlas/ResBuyUseViewAtlas/RGB/ResBuyUseViewAtlas_RGB");

                int typeIndex = 0;
                // Tag bar children from index 2 onward are paired with m_nShowType in order, so
                // child 2 gets the marker for Res_Forage, child 3 for Res_Wood, and so on. Add
                // throws if a type would get a second marker.
                for (int i = 2; i < m_kPageTagManager.transform.childCount; i++)
                {
                    GameObject tempObj = m_kPageTagManager.transform.GetChild(i).Find("StuffUp").gameObject;
                    m_stuffIcon.Add(m_nShowType[typeIndex], tempObj);
                    typeIndex++;
                }
                
                ShowStuffUpIcon();

                
                // Events and the timer are registered here, after the prefab has loaded, so
                // OnUpdateView can only run once the tag bar and m_stuffIcon are set up.
                AppMain.Instance.GlobalEvent.AddEvent(eNameUI.ResBuyUse_Refresh, OnUpdateView);
                AppMain.Instance.GlobalEvent.AddEvent(eName.OnAcrossDay, OnUpdateView);
                TimerManager.AddTimer(1f, OnTimer);
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
             // Removes the same registrations; if the window closes before the prefab loads, they
             // were never added.
             TimerManager.RemoveTimer(OnTimer);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.ResBuyUse_Refresh, OnUpdateView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnUpdateView);
            
        }

        /// <summary>
        /// On each tick, for every boost row, finds the buff queue entry with the row's buff id and
        /// lets the row show the remaining time or hide it.
        /// </summary>
        void OnTimer()
        {
            var buffList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);

            for (int i = 0; i < m_dataList.Count; i++)
            {
                if(m_dataList[i].m_nBuffId == 0)
                {
                    continue;
                }


                var queueData = GetItemByBuffId(m_dataList[i].m_nBuffId, buffList);
                m_dataList[i].OnTimer(queueData);
            }
        }

        /// <summary>
        /// The tag bar calls this with the new tag index, including the overview tag 0.
        /// </summary>
        private void OnTagChange(int index, GameObject oldobj, GameObject newobj)
        {
            m_nShowTypeIndex = index;
            UpdateView();
        }

        /// <summary>
        /// The parameter is a ResType, turned into a position in m_nShowType and clicked as a tag.
        /// This position is offset by the overview tag, like m_nNowShowType.
        /// </summary>
        private void OnUpdateView(object[] param)
        {

            int nShowViewType = 0;
            if(param != null && param.Length > 0)
            {
                nShowViewType = m_nShowType.IndexOf((ResType)param[0]) + 1;
            }

            if(nShowViewType < 0 )
            {
                nShowViewType = 0;
            }

            m_kPageTagManager.TagClick(nShowViewType);
            ShowStuffUpIcon();
        }

        /// <summary>
        /// Tag 0 shows the overview list; any other tag shows the list for m_nNowShowType.
        /// </summary>
        void UpdateView()
        {
            if(m_nShowTypeIndex == 0)
            {
                UpdateAll();
                return;
            }


            UpdateRes();

            
        }

        /// <summary>
        /// Overview rows are created from the row template on first use and then only refreshed;
        /// type i always goes to row i.
        /// </summary>
        void UpdateAll()
        {
            m_objAll.SetActive(true);
            m_objRes.SetActive(false);
            for (int i = 0; i < m_nShowType.Count; i++)
            {
                if(m_kAllItemList.Count <= i)
                {
                    GameObject child = UIUtils.AddChild(m_objAllItem, m_objAllItemParent.transform);
                    ResAllItem item = new ResAllItem(child);
                    m_kAllItemList.Add(item);
                }

                m_kAllItemList[i].UpdateData(m_nShowType[i]);

            }
        }

        /// <summary>
        /// Builds the list for the selected type in three groups, in this order: boosts sold in the
        /// mall, matching boxes in the bag, and mall goods of that type that the bag does not
        /// already hold.
        /// </summary>
        void UpdateRes()
        {
            m_objAll.SetActive(false);
            m_objRes.SetActive(true);

            var ResBuffGoodList = ShopModel.Instance.GetGoodsList(Def.ShopType.Mall, ShopGoodsType.Buff);
            List<ShopGoodsData> ResBuffDataList = new List<ShopGoodsData>();
            for (int i = 0; i < ResBuffGoodList.Count; i++)
            {
                var itemConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ItemConfig>(ResBuffGoodList[i].Config.goodsId);
                // A boost counts for this type when its item child type is res_issuance and the
                // first value of its first use result equals the type's number as text.
                if(ItemChildType.res_issuance == (ItemChildType)itemConfig.childType && itemConfig.useResult[0].Length > 0)
                {

                    if(itemConfig.useResult[0][0] == ((int)m_nNowShowType).ToString())
                    {
                        ResBuffDataList.Add(ResBuffGoodList[i]);
                    }
                }
            }

            // The header shows only when this type has at least one boost.
            m_objTitle_1.SetActive(ResBuffDataList.Count > 0);


            var itemDataList = BagManager.Inst.GetItemListWithBagTypeAndChildType(ItemBagType.goods, ItemChildType.box_Res);
            var goodsList = GetGoodsListWithResType(m_nNowShowType);




            // Walked backwards so RemoveAt does not skip entries. It removes bag boxes for other
            // types, and res_issuance items, which appear as boosts instead.
            for (int i = itemDataList.Count - 1; i >= 0; i--)
            {
                var item = itemDataList[i];
                if(item.baseData.useResult[0][0] != ((int)m_nNowShowType).ToString() || item.baseData.childType == (int)ItemChildType.res_issuance)
                {
                    itemDataList.RemoveAt(i);
                }
                else
                {
                    // A kept bag box removes the first mall good with the same item id, so an
                    // owned item is listed only once, with its use button.
                    for (int j = goodsList.Count -1; j>=0; j--)
                    {
                        if(goodsList[j].goodsId == item.sid)
                        {
                            goodsList.RemoveAt(j);
                            break;
                        }
                    }
                }
            }

            // Bag boxes are ordered by the second value of their first use result, smallest first;
            // mall goods are ordered by their configured sort value.
            itemDataList.Sort((_data1, _data2) => {
                return _data1.baseData.useResult[0][1].Str2Int() - _data2.baseData.useResult[0][1].Str2Int();
            });
            goodsList.Sort((_data1, _data2) => {
                return _data1.Config.sort - _data2.Config.sort;
            });

            // The row index runs across the groups in turn. With 1 boost, 2 bag boxes and 3 goods,
            // row 0 is the boost, rows 1 and 2 take bag boxes 0 and 1, and rows 3 to 5 take goods
            // 0 to 2.
            for (int i = 0; i < itemDataList.Count + goodsList.Count + ResBuffDataList.Count; i++)
            {
                if(m_dataList.Count <= i)
                {
                    var child = UIUtils.AddChild(m_objItemTempFab, m_kRichGrid.transform);
                    ResUseBuyItem item = new ResUseBuyItem(child, this);
                    m_dataList.Add(item);
                }


                if (i < ResBuffDataList.Count)
                {
                    m_dataList[i].InitBuffData(ResBuffDataList[i], i);    
                }
                else if(i < ResBuffDataList.Count + itemDataList.Count)
                {
                    m_dataList[i].Init(itemDataList[i - ResBuffDataList.Count], i);    
                }else
                {
                    m_dataList[i].Init(goodsList[i - itemDataList.Count - ResBuffDataList.Count], i);

                }
            }

            // Pooled rows past the new total, left over from a longer list, are hidden.
            for(int i = itemDataList.Count + goodsList.Count + ResBuffDataList.Count; i < m_dataList.Count; i++)
            {
                m_dataList[i].Hide();
            }

            m_kRichGrid.repositionNow = true;

            // Scrolls back to the top, and OnTimer fills in the boost times at once instead of
            // waiting for the next tick.
            mScrollRect.verticalNormalizedPosition = 1f;
            OnTimer();
        }

        /// <summary>
        /// Collects, for each resource type, every mall boost whose config targets it, then updates
        /// the tag markers and overview rows from which of those boosts are running.
        /// </summary>
        void ShowStuffUpIcon()
        {
            var ResBuffGoodList = ShopModel.Instance.GetGoodsList(Def.ShopType.Mall, ShopGoodsType.Buff);
            List<ItemConfig> ResBuffDataList = new List<ItemConfig>();
            List<int> ResBuffTypeIndexList = new List<int>();
            for (int index= 0; index < m_nShowType.Count; index++)
            {
                int type = (int)m_nShowType[index];
                for (int i = 0; i < ResBuffGoodList.Count; i++)
                {
                    var itemConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ItemConfig>(ResBuffGoodList[i].Config.goodsId);
                    if(ItemChildType.res_issuance == (ItemChildType)itemConfig.childType && itemConfig.useResult[0].Length > 0)
                    {
                        if(itemConfig.useResult[0][0] == type.ToString())
                        {
                            ResBuffDataList.Add(itemConfig);
                            ResBuffTypeIndexList.Add(index);
                        }
                    }
                }

                
            }


            var buffList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);


            // The index i here covers matched boost configs; each config's resource position in
            // m_nShowType is kept alongside it, and a type is sped up if any of its boosts is active.
            for (int i = 0; i < m_bSpeedUp.Count; i++)
            {
                // Reset first, so a boost that has ended clears its marker.
                m_bSpeedUp[i] = false;
            }
            for (int i = 0; i < ResBuffDataList.Count; i++)
            {
                var data = GetItemByBuffId(ResBuffDataList[i].buffId, buffList);
                int typeIndex = ResBuffTypeIndexList[i];
                if(data != null)
                {
                    m_bSpeedUp[typeIndex] = true;
                }
                // A type with two boosts ends up marked whichever order they come in, because once
                // one is found running, m_bSpeedUp stays true for the later checks. Types with no
                // matching boost config are not touched here and keep their current marker state.
                m_stuffIcon[m_nShowType[typeIndex]].SetActive(m_bSpeedUp[typeIndex]);
            }


            // Overview rows follow m_nShowType order, so row i takes the state of type i; rows not
            // yet built are skipped.
            for (int i = 0; i < m_kAllItemList.Count; i++)
            {
                m_kAllItemList[i].ShowSpeedUp(m_bSpeedUp[i]);
            }
        }



        /// <summary>
        /// Uses one of the row's items. If some are left, only this row is refreshed; if none are
        /// left, the whole view is rebuilt so the mall good that was hidden behind the owned item
        /// appears again.
        /// </summary>
        void OnBtnUseClick(ResUseBuyItem child)
        {
            PropUseManager.Inst.UseProp(child.itemdata, () =>
            {
                var itemCount = BagManager.Inst.GetItemDataCountBySid(child.itemdata.sid);
                if(itemCount > 0)
                {
                    child.Refresh();
                    OnTimer();
                }
                else
                {
                    UpdateView();
                }
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_UseSucceed"));
                ShowStuffUpIcon();
            });
        }

        void OnBtnBuyAndUseClick(ResUseBuyItem child)
        {
            // Checks the first price entry of the row's good against the player's Res_Rmb and
            // returns without a request when it is not enough.
            if(!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, child.m_Config.price[0]))
            {
                return;
            }

            SendBuyAndUseProp(child.m_Data.id, child.m_Data.goodsId, () =>
            {
                // Runs only once BuyAndUseProp calls back, and records one purchase in the local
                // mall data so Refresh sees the new buy counts.
                var shopData = ShopModel.Instance.ShopDic[Def.ShopType.Mall];
                shopData.Buy(child.m_Data.id, 1);
                
                child.Refresh();
                OnTimer();
                ShowStuffUpIcon();
            });
        }



        /// <summary>
        /// Returns a new list, since FindAll builds one, so UpdateRes can remove entries without
        /// changing m_nGoodsList.
        /// </summary>
        List<ShopGoodsData> GetGoodsListWithResType(ResType type)
        {
            List<ShopGoodsData> list = new List<ShopGoodsData>();
            if (m_nGoodsList == null || m_nGoodsList.Count == 0)
            {
                return list;
            }
            list = m_nGoodsList.FindAll((data) =>
            {
                var itemConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ItemConfig>(data.goodsId);
                // Goods with no item config or no use result are logged and left out.
                if (itemConfig == null || itemConfig.useResult.Length == 0)
                {
                    HonorCore.Log.Warning("未配置宝箱掉落数据");
                    return false;
                }

                // The first value of the first use result must parse to the resource type's
                // number.
                return itemConfig.useResult[0][0].Str2Int().Equals((int)type);
            });

            return list;
        }

        /// <summary>
        /// One empty name for the overview tag and one for each resource type, so the tags show
        /// only icons.
        /// </summary>
        private List<string> tagNameList()
        {
            
            List<string> nameList = new List<string>();
            nameList.Add(string.Empty);
            for (int i = 0; i < m_nShowType.Count; i++)
            {
                nameList.Add("");
            }
            return nameList;
        }
        /// <summary>
        /// Selected or unselected icon names for the five tags, in the same order as tagNameList.
        /// </summary>
        private List<string> tagIconList(bool isSelect)
        {
            List<string> iconList = new List<string>();
            iconList.Add(isSelect ? "icon_zy_zl" : "Unicon_zy_zl");
            iconList.Add(isSelect ? "icon_zy_ls" : "Unicon_zy_ls");
            iconList.Add(isSelect ? "icon_zy_mc" : "Unicon_zy_mc");
            iconList.Add(isSelect ? "icon_zy_sk" : "Unicon_zy_sk");
            iconList.Add(isSelect ? "icon_zy_tk" : "Unicon_zy_tk");

            return iconList;
        }

        void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ResBuyUseView);   
        }

        /// <summary>
        /// Buys and uses one unit of a mall good. In the callback it deducts the cost from the
        /// player's Res_Rmb locally, shows the result tip for the good's item, then calls the
        /// caller's callback, so the cost is taken before that callback records the purchase.
        /// </summary>
        void SendBuyAndUseProp(long shopSid, long itemId, CallBack callBack)
        {
            PropUseManager.Inst.BuyAndUseProp(Def.ShopType.Mall, shopSid, itemId, 1, (ErlArray arr) =>
            {
                ShopGoodsConfig shopConfig = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(shopSid);
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, ShopModel.Instance.ShopDic[Def.ShopType.Mall].OnNeedToCost(shopSid, true));
                PropUseManager.Inst.ShowUsePropTip(arr, ItemData.GetNewItemData(shopConfig.goodsId));
                if(callBack != null)
                {
                    callBack();
                }
            });
        }

        /// <summary>
        /// Linear search by SID; returns null when that boost is not running.
        /// </summary>
        MSGQueueItemData GetItemByBuffId(long buffId , List<MSGQueueItemData> dataList)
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

        private void ShowHelpContent()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            m_objHelpContent.SetActive(true);
        }

        private void HideHelpContent()
        {
            GameAudioManager.Inst.PlayAudioByID(102);
            m_objHelpContent.SetActive(false);
        }





    }
}
