/*
 * Caches one ShopData per shop type, fetched from the game server, and drives buying, refreshing,
 * filtering and refresh-countdown messages on top of that cache. ShopDic starts with every shop
 * type except end mapped to null, and each entry is filled or replaced only when a server reply
 * arrives. CheckAndGetShopInfo decides between the cache and a fetch, while buy and refresh
 * replies update the cached ShopData in place. Buy, refresh and filter calls index ShopDic[type]
 * and then use the entry, so the shop must have been fetched first or they throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using UnityEngine;

namespace GameLib
{
    public class ShopModel : ModelBase
    {
        /// <summary>
        /// Created lazily on the first Instance read, and cleared again by Dispose.
        /// </summary>
        private static ShopModel instance = null;
        public static ShopModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ShopModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// Keys are fixed by the constructor. A null value means the shop has not been fetched yet,
        /// and indexing with ShopType.end throws KeyNotFoundException because end is never added.
        /// </summary>
        public Dictionary<Def.ShopType, ShopData> ShopDic = new Dictionary<Def.ShopType, ShopData>();

        public ShopModel()
        {
            // Enum.GetValues returns every declared shop type, so each new enum member gets a slot
            // automatically.
            Array ShopTypes = Enum.GetValues(typeof(Def.ShopType));
            for (int i = 0; i < ShopTypes.Length; i++)
            {
                Def.ShopType shoptype = (Def.ShopType)ShopTypes.GetValue(i);

                if (shoptype != GameLib.Def.ShopType.end)
                {
                    ShopDic.Add(shoptype, null);
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // Clearing instance makes the next Instance read build a fresh model with an all-null
            // cache; this is skipped if ShopDic has been set to null.
            if(ShopDic == null) return;

            instance = null;
        }

        /// <summary>
        /// 商店数据是否需要从服务器拉取
        /// </summary>
        public bool OnNeedToGetInfoFromServer(Def.ShopType type)
        {
            // A missing shop counts as needing a fetch, and a loaded one needs one only while its
            // NeedRefresh flag is set.
            ShopData data = ShopDic[type];
            if (data == null)
                return true;

            if (data.NeedRefresh)
                return true;

            return false;
        }

        /// <summary>
        /// 从服务器拉取最新商店数据
        /// </summary>
        public void OnGetShopInfoFromServer(Def.ShopType type, CallBack<ShopData> callBack)
        {
            string serverType = ShopNet.GetServerTypeWithShopType(type);
            GameNetBase.getNet<ShopNet>().ShopGet(serverType,
                delegate(ErlArray erlArray)
                {
                    // The old entry is dropped and a new ShopData is built from the reply, so any
                    // reference held by a caller keeps pointing at the stale object.
                    ShopDic[type] = null;
                    ShopData data = new ShopData(type);
                    data.ParseShopData(erlArray);

                    ShopDic[type] = data;
                    if (callBack != null) callBack(ShopDic[type]);
                });
        }

        /// <summary>
        /// 检查并获取商店信息
        /// 需要从服务器获取 则获取
        /// 不需要从服务器获取 则返回当前数据
        /// </summary>
        public void CheckAndGetShopInfo(Def.ShopType type, CallBack<ShopData> callBack)
        {
            // Read before the decision so that an existing entry can be told OnAllowRefresh(false)
            // ahead of the refetch.
            ShopData data = Instance.ShopDic[type];
            if (OnNeedToGetInfoFromServer(type))
            {
                if (data != null)
                {
                    ShopDic[type].OnAllowRefresh(false);
                }
                
                OnGetShopInfoFromServer(type, callBack);
            }
            else
            {
                // The cached data is handed back synchronously here, while the fetch branch
                // answers later from the network callback.
                callBack(data);
            }
        }

        public void OnShopBuy(Def.ShopType type, int sid, int number, CallBack callBack)
        {
            string serverType = ShopNet.GetServerTypeWithShopType(type);
            GameNetBase.getNet<ShopNet>().ShopBuy(serverType, sid, number,
                delegate(ErlArray erlArray)
                {
                    ShopData data = ShopDic[type];
                    // The local purchase count is updated before the reward window opens, which
                    // requires the shop to be cached already.
                    data.Buy(sid, number);

                    // Rewards are parsed from the reply with argument 2 and shown in a window that
                    // closes by itself.
                    List<AwardData> awardList = PlayerModel.Inst.ParseAward(erlArray, 2);

                    GetAwardManager.Instance.ShowGetAwardWindow(awardList, AwardCloseType.AutoClose);
                    if (callBack != null) callBack();
                });
        }
        //一键购买并使用
        public void OnShopBuyAndUse(Def.ShopType type, long sid, long itemId, int number, CallBack callBack)
        {
            PropUseManager.Inst.BuyAndUseProp(type, sid,itemId, number, delegate(ErlArray erlArray)
            {
                ShopData data = ShopDic[type];
                data.Buy(sid, number);

                var cfg =
                    ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(sid);

                PropUseManager.Inst.ShowUsePropTip(erlArray, ItemData.GetNewItemData(cfg.goodsId), 1);
                if (callBack != null) callBack();
                // Only VIP shop purchases trigger the red-point refresh events for the activity
                // entries.
                if (Def.ShopType.VIP == type)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity, "1004");
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity_Main);
                }
            });
        }

        public void OnShopRefresh(Def.ShopType type, CallBack<ShopData> callBack)
        {
            string serverType = ShopNet.GetServerTypeWithShopType(type);
            GameNetBase.getNet<ShopNet>().ShopRefresh(serverType, delegate(ErlArray erlArray)
                {
                    ShopData data = ShopDic[type];
                    // Unlike a full fetch, a refresh parses the reply into the existing ShopData,
                    // so references held elsewhere see the new goods.
                    data.ParseShopData(erlArray);

                    if (callBack != null) callBack(ShopDic[type]);
                });
        }

        public static ShopConfig GetShopConfig(Def.ShopType type)
        {
            // ShopConfig entries are looked up by the shop type's hash code widened to long, the
            // same key that OnGetRemainRefreshTime uses.
            return ConfigManager.Instance.GetConfigFromDic<ShopConfig>(((long)type.GetHashCode()));
        }

        /// <summary>
        /// 获取指定类型的商品列表
        /// </summary>
        /// <param name="shopType">商店类型</param>
        /// <param name="goodsType">商品类型</param>
        public List<ShopGoodsData> GetGoodsList(Def.ShopType shopType, ShopGoodsType goodsType)
        {
            // An empty uid or an unloaded shop yields a new empty list rather than null.
            if(PlayerModel.Inst.Uid == string.Empty || ShopDic[shopType] == null)
                return new List<ShopGoodsData>();

            if (goodsType == ShopGoodsType.All)
                return ShopDic[shopType].GoodsList;

            // A good matches when any entry of its showType array equals the numeric goods type;
            // FindAll builds a new list.
            List<ShopGoodsData> _dataList =  ShopDic[shopType].GoodsList.FindAll(delegate(ShopGoodsData _data)
                 {
                     if(_data == null) return false;

                     for (int i = 0; i < _data.Config.showType.Length; i++)
                     {
                         if (_data.Config.showType[i] == (int)goodsType)
                             return true;
                     }
                     return false;
                 }
            );
            return _dataList;
            
        }

        /// <summary>
        /// 获取商店商品剩余刷新时间（秒）
        /// </summary>
        /// <param name="shopType"></param>
        /// <returns></returns>
        public int OnGetRemainRefreshTime(Def.ShopType shopType,long calcTime = 0)
        {
            // A calcTime of 0 means the current time.
            long nowTime = calcTime == 0 ? TimeKit.GetNowUnixTime() : calcTime;
            int currSecond = (int)TimeUtils.GetSecondsOfDay(nowTime, true);

            int nextSecond = 0;
            ShopConfig cfg =
                ConfigManager.Instance.GetConfigFromDic<ShopConfig>(((long)shopType.GetHashCode()));

            // Stops at the first refresh time later than now; if none is later, nextSecond is left
            // at the last entry. With times 21600 and 64800 and currSecond 30000, the loop stops
            // at 64800 and returns 34800.
            for (int i = 0; i < cfg.refreshTime.Length; ++i)
            {
                int _refreshSecond = StringUtils.Str2Int(cfg.refreshTime[i]);
                nextSecond = _refreshSecond;
                if (_refreshSecond > currSecond)
                    break;
            }

            //当前时间已超过最后的刷新时间 则取下一个刷新时间
            if (nextSecond <= currSecond)
            {
                int _refreshSecond = 0;
                if (cfg.refreshTime.Length != 0) _refreshSecond = StringUtils.Str2Int(cfg.refreshTime[0]);
                return 86400 - currSecond + _refreshSecond;
            }
            else
            {
                return (nextSecond - currSecond);
            }
        }

        /// <summary>
        /// 初始化商店的刷新标志
        /// </summary>
        public void InitRemainRefreshTag(Def.ShopType shopType)
        {
            long oldTime = PlayerPrefsManager.Instance.GetShopOpenLastTime();
            
            //处理进游戏时间到获取数据时间之间的 刷新标记 
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnShopCheck);
            SetRemainRefreshTag(shopType);    
        }

        private void SetRemainRefreshTag(Def.ShopType shopType)
        {
            //插入一条消息队列 用于提示 商店拥有新的物品可刷新了
            MSGQueueItemData data = new MSGQueueItemData();
            data.QueueType = MSGQueueType.Shop;
            data.SID = (int) shopType;
            data.StartTime = HonorCore.Time.TimeKit.GetSecondTime();
            data.NeedTime = OnGetRemainRefreshTime(shopType);
            // When the countdown expires, it schedules the next countdown and raises the check
            // event again, so each call starts its own repeating chain.
            data.TimeOverDo = () =>
                {
                    SetRemainRefreshTag(shopType);
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnShopCheck);
                };
            MSGQuequeManager.Inst.AddToMSGQueue(data);
        }

        public List<ShopGoodsData> GetGoodsListByuseResult(Def.ShopType shopType, ResType type,bool checkCanbuy = false)
        {
            List<ShopGoodsData> _ret = new List<ShopGoodsData>();
            ShopData data = ShopDic[shopType];

            List<ShopGoodsData> goodlist = data.GoodsList;
            for (int i = 0; i < goodlist.Count; i++)
            {
                // Goods whose useResult is empty or has an empty first row are skipped; otherwise
                // the first field must equal the resource type as a number string.
                string[][] useResult = goodlist[i].GoodsConfig.useResult;
                if (useResult.Length == 0) continue;
                if (useResult[0].Length == 0) continue;

                if (useResult[0][0] == ((int)type).ToString())
                {
                    if (!checkCanbuy)
                    {
                        _ret.Add(goodlist[i]);
                    }
                    else if(data.IsAbleToBuy(goodlist[i].id,false))
                    {
                        _ret.Add(goodlist[i]);
                    }
                }
            }

            // Sorted by the second useResult field in descending order, with goods lacking it
            // treated as 0. For values 500, 100 and none, the order is 500, 100, then the missing
            // one.
            _ret = _ret.OrderByDescending(d => d.GoodsConfig.useResult[0].Length > 1 ? StringUtils.Str2Int(d.GoodsConfig.useResult[0][1]) : 0).ToList();
            return _ret;
        }

        public void GetShopGoodsDataByShopGoodId(Def.ShopType _ShopType, long _goodId, CallBack<ShopData, ShopGoodsData> _call)
        {
            // Always fetches from the server first, then calls _call once for each good with a
            // matching id, or never if none matches.
            OnGetShopInfoFromServer(_ShopType, delegate(ShopData _shopData)
            {
                List<ShopGoodsData> shopgoodlist = _shopData.GoodsList;
                for (int i = 0; i < shopgoodlist.Count; i++)
                {
                    ShopGoodsData gooditem = shopgoodlist[i];
                    if (gooditem.id == _goodId)
                    {
                        _call(_shopData, gooditem);
                    }
                }
            });            
        }

        public void ShowBuyGoodsView(ShopData m_shopData, ShopGoodsData m_goodsData, CallBack _call = null)
        {
            ItemData itemData = ItemData.GetNewItemData(m_goodsData.Config.goodsId);
            BuyPopType popType = BuyPopType.Mall;
            // Shop types not listed fall back to the Mall popup, and TownSpecialty shares the
            // ArmyGroup popup.
            switch (m_shopData.shopType)
            {
                case GameLib.Def.ShopType.Mall:
                    popType = BuyPopType.Mall;
                    break;
                case GameLib.Def.ShopType.ArmyGroup:
                    popType = BuyPopType.ArmyGroup;
                    break;
                case GameLib.Def.ShopType.TownSpecialty:
                    popType = BuyPopType.ArmyGroup;
                    break;
            }
            // The VIP level and purchasability are checked before the popup opens, so a blocked
            // good shows no dialog.
            if (PlayerModel.Inst.VipLv < m_goodsData.VipLevelLimitBuy)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("VIP_Tip4"), 0.5f);
                return;
            }
            if (!m_shopData.IsAbleToBuy(m_goodsData.id, true))
            {
                return;
            }
            int propCount = BagManager.Inst.GetItemDataCountBySid(m_goodsData.Config.goodsId);
            ResType _ResType = (ResType)m_goodsData.Config.priceType;
            int _cost = m_shopData.OnNeedToCost(m_goodsData.Config.id, true);
            PopViewManager.Instance.ShowBuyPopView(m_goodsData.Config, propCount, itemData.baseData.name, popType, m_shopData.CanBuyCount(m_goodsData.id), _ResType, _cost, true, Lang.get("Shop_Buy"), delegate(int num, object[] param)
            {
                // The cost is recomputed for the chosen quantity, and purchasability is checked
                // again in case it changed while the popup was open.
                _cost = m_shopData.OnNeedToCost(m_goodsData.id, true, num);
                if (!PlayerModel.Inst.CheckCoinEnough(_ResType, _cost))
                    return;
                if (!m_shopData.IsAbleToBuy(m_goodsData.id, false))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(Lang.get("Shop_Buy_Over"));
                    PopViewManager.Instance.ShowFloatView(sb.ToString(), 0.5f);
                    return;
                }
                ShopModel.Instance.OnShopBuy(m_shopData.shopType, (int)m_goodsData.id, num, () =>
                {
                    // Coins are deducted locally only after the server confirms the purchase,
                    // using the cost computed for the chosen quantity.
                    PlayerModel.Inst.UseCoinResource(_ResType, _cost);
                    if(_call != null)
                        _call();
                });
            });
        }

    }
}
