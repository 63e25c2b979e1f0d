/*
 * Holds one shop's client-side state decoded from server ErlArray messages: the goods on sale,
 * per-goods bought counters, and refresh counters. ParseShopData or ParseHalfPriceShopData
 * replaces GoodsList and BoughtGoodsList as a whole. The query methods then find goods by id in
 * those two lists and combine config limits, server-wide caps and the current VIP config to give
 * remaining purchases, maximum purchases and cost. Buy records a purchase in BoughtGoodsList.
 * ShopGoodsData loads its configs and VIP increments on first read and caches them, so those
 * values do not change for the life of the object.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.Net.Erl;
using HonorCore.Time;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// One shop's goods and purchase state. The query methods look goods up with List.Find, so the
    /// first entry with a matching id is the one used.
    /// </summary>
    public class ShopData
    {
        /// <summary>
        /// Fixed at construction; passed to ShopModel when asking for the remaining refresh time.
        /// </summary>
        public readonly Def.ShopType shopType;

        /// <summary>
        /// Replaced, not merged, by either parse method. CanBuyCount, MaxBuyCount and OnNeedToCost
        /// read goodsData.Config without a null check, so they need the id to be present here.
        /// </summary>
        public List<ShopGoodsData> GoodsList = new List<ShopGoodsData>();

        /// <summary>
        /// May hold ids that are not in GoodsList, because server-limited entries are added whether
        /// or not the goods are on sale.
        /// </summary>
        public List<ShopBoughtGoodsData> BoughtGoodsList = new List<ShopBoughtGoodsData>();

        public int UseFreeRefreshCount;

        public int RefreshedCount;

        public int RmbRefCount;

        public long LastRefreshTime;

        /// <summary>
        /// False until OnAllowRefresh sets it; neither parse method changes it.
        /// </summary>
        private bool m_needRefresh;

        public bool NeedRefresh
        {
            get
            {
                return m_needRefresh;
            }
        }

        public ShopData(Def.ShopType _shopType)
        {
            shopType = _shopType;
        }

        /// <summary>
        /// Reads the message positionally through index. Element 0 holds three lists: goods ids,
        /// hot ids and rebate entries. Element 1 holds bought entries. Element 2 holds
        /// server-limited entries. Four scalars follow: free refreshes used, last refresh time,
        /// refresh count and the RmbRefCount value. Reordering any of the index++ reads shifts
        /// every later field.
        /// </summary>
        public void ParseShopData(ErlArray erlArray)
        {
            int index = 0;
            //商品
            Dictionary<long, ShopGoodsData> itemDic = new Dictionary<long, ShopGoodsData>();
            ErlArray tmpErlArray = erlArray.Value[index++] as ErlArray;
            //服务器传过来的商品ID数组
            ErlArray itemList = tmpErlArray.Value[0] as ErlArray;
            // A duplicate id overwrites the earlier entry, so each goods id ends up with one
            // ShopGoodsData.
            for (int i = 0; i < itemList.Value.Length; i++)
            {
                ShopGoodsData item = new ShopGoodsData();
                item.id = StringUtils.Str2Long(itemList.Value[i].GetValueString());
                itemDic[item.id] = item;
            }
            //热销商品ID数组
            ErlArray hotItemList = tmpErlArray.Value[1] as ErlArray;
            for (int i = 0; i < hotItemList.Value.Length; i++)
            {
                long id = StringUtils.Str2Long(hotItemList.Value[i].GetValueString());
                // Hot ids that are not among the goods on sale are ignored.
                if (itemDic.ContainsKey(id))
                {
                    itemDic[id].hot = true;
                }
            }
            ErlArray rebateList = tmpErlArray.Value[2] as ErlArray;
            for (int i = 0; i < rebateList.Value.Length; i++)
            {
                ErlArray tempArray = rebateList.Value[i] as ErlArray;
                long id = StringUtils.Str2Long(tempArray.Value[0].GetValueString()); //商品ID
                if (itemDic.ContainsKey(id))
                {
                    // Stored in ten-thousandths, so a value of 8000 becomes 0.8f. A value of 0
                    // leaves rebate at 0, and the Rebate getter then falls back to
                    // Config.Discount.
                    itemDic[id].Rebate = StringUtils.Str2Int(tempArray.Value[1].GetValueString()) / 10000.0f; //折扣系数
                    // Start and end are kept as ints and compared with TimeKit.GetSecondTime in
                    // IsInRebate. An end of 0 means the window has no end.
                    itemDic[id].rebateStartTime = StringUtils.Str2Int(tempArray.Value[2].GetValueString());   // 折扣开始时间
                    itemDic[id].rebateEndTime = StringUtils.Str2Int(tempArray.Value[3].GetValueString());     // 折扣结束时间
                }
            }
            GoodsList = new List<ShopGoodsData>(itemDic.Values);

            //已购买商品
            var goodsBoughtDic = new Dictionary<long, ShopBoughtGoodsData>();
            ErlArray alreadyBought = erlArray.Value[index++] as ErlArray;
            for (int i = 0; i < alreadyBought.Value.Length; i++)
            {
                ErlArray tempArray = alreadyBought.Value[i] as ErlArray;
                long id = StringUtils.Str2Long(tempArray.Value[0].GetValueString());
                if (!goodsBoughtDic.ContainsKey(id))
                {
                    goodsBoughtDic.Add(id, new ShopBoughtGoodsData());
                    goodsBoughtDic[id].id = id;
                }
                // The entry's length selects the counter. With 3 elements, element 2 is the daily
                // count. With 2 elements, element 1 is the lifetime count. Any other length only
                // creates the record and sets no counter.
                if (tempArray.Value.Length.Equals(3))
                {
                    goodsBoughtDic[id].timesDic[ShopBoughtGoodsData.BuyTimesType.day] = StringUtils.Str2Int(tempArray.Value[2].GetValueString()); //今天内购买的次数，24小时会重置
                }
                else if (tempArray.Value.Length.Equals(2))
                {
                    goodsBoughtDic[id].timesDic[ShopBoughtGoodsData.BuyTimesType.player] = StringUtils.Str2Int(tempArray.Value[1].GetValueString());  //玩家生涯限购次数
                }
            }

            //服务器有限购次数限制的商品
            ErlArray servicelimitbuy = erlArray.Value[index++] as ErlArray;
            for (int i = 0; i < servicelimitbuy.Value.Length; i++)
            {
                ErlArray tempArray = servicelimitbuy.Value[i] as ErlArray;
                long id = StringUtils.Str2Long(tempArray.Value[0].GetValueString());  //商品ID

                if (!goodsBoughtDic.ContainsKey(id))
                {
                    goodsBoughtDic.Add(id, new ShopBoughtGoodsData());
                    goodsBoughtDic[id].id = id;
                }

                // Total server-wide cap. A value of 0 is treated as no cap by CanBuyCount and
                // MaxBuyCount.
                goodsBoughtDic[id].times_Service_Limit = StringUtils.Str2Int(tempArray.Value[1].GetValueString()); //限购总次数
                // Copies the server-wide cap onto the goods entry as well when the id is among
                // the goods on sale parsed above.
                if (itemDic.ContainsKey(id))
                {
                    itemDic[id].times_Service_Limit = goodsBoughtDic[id].times_Service_Limit;
                }
                goodsBoughtDic[id].timesDic[ShopBoughtGoodsData.BuyTimesType.service] = StringUtils.Str2Int(tempArray.Value[2].GetValueString());  //已经购买次数
            }
            // Holds both sources: records from the bought list and records from the server-limited
            // list, merged by id.
            BoughtGoodsList = new List<ShopBoughtGoodsData>(goodsBoughtDic.Values);

            UseFreeRefreshCount = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            // The raw value goes through TimeUtils.GetSecondsOfDay before it is stored, so it is
            // not the server value as received.
            LastRefreshTime = TimeUtils.GetSecondsOfDay(StringUtils.Str2Long(erlArray.Value[index++].GetValueString()), true);
            RefreshedCount = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            RmbRefCount = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
        }

        /// <summary>
        /// 解析特价商店计划（SVR8394 半价商店计划 ）
        /// </summary>
        public void ParseHalfPriceShopData(ErlArray erlArray)
        {
            // Each element is [id, server cap, server bought count, lifetime bought count]. Every
            // id gets both a goods entry and a bought entry. Hot flags, rebates and the refresh
            // counters are not set here, and refresh counters from an earlier parse are kept.
            Dictionary<long, ShopGoodsData> itemDic = new Dictionary<long, ShopGoodsData>();
            Dictionary<long, ShopBoughtGoodsData> goodsBoughtDic = new Dictionary<long, ShopBoughtGoodsData>();
            for (int i = 0; i < erlArray.Value.Length; i++)
            {
                ErlArray tempArray = erlArray.Value[i] as ErlArray;
                long id = StringUtils.Str2Long(tempArray.Value[0].GetValueString());
                //商品信息
                ShopGoodsData item = new ShopGoodsData();
                item.id = id;
                itemDic[item.id] = item;

                //已购买商品信息
                if (!goodsBoughtDic.ContainsKey(id))
                {
                    goodsBoughtDic.Add(id, new ShopBoughtGoodsData());
                    goodsBoughtDic[id].id = id;
                }
                goodsBoughtDic[id].times_Service_Limit = StringUtils.Str2Int(tempArray.Value[1].GetValueString()); //限购总次数
                // Copied onto the goods entry because CanBuyCount and MaxBuyCount read the cap
                // from ShopGoodsData, not from the bought record.
                itemDic[id].times_Service_Limit = goodsBoughtDic[id].times_Service_Limit;
                goodsBoughtDic[id].timesDic[ShopBoughtGoodsData.BuyTimesType.service] = StringUtils.Str2Int(tempArray.Value[2].GetValueString());  //已经购买次数
                goodsBoughtDic[id].timesDic[ShopBoughtGoodsData.BuyTimesType.player] = StringUtils.Str2Int(tempArray.Value[3].GetValueString());//玩家生涯限购次数
            }
            //半价商品
            GoodsList = new List<ShopGoodsData>(itemDic.Values);
            //半价购买信息
            BoughtGoodsList = new List<ShopBoughtGoodsData>(goodsBoughtDic.Values);
        }

        // 允许刷新
        public void OnAllowRefresh(bool value = true)
        {
            // Only this method writes the flag; call with false to clear it.
            m_needRefresh = value;
        }

        /// <summary>
        /// Returns false, with a warning, when the id is not on sale. Returns true when there is no
        /// bought record, so no limits are checked for goods that have never been bought. Otherwise
        /// returns true when CanBuyCount is positive.
        /// </summary>
        public bool IsAbleToBuy(long id, bool needHint = false, string HintAddition = "")
        {
            ShopGoodsData goodsData = GoodsList.Find(delegate (ShopGoodsData goods) { return goods.id.Equals(id); });
            if (goodsData == null)
            {
                Log.Warning("此商品不在售货列表中:" + id);
                return false;
            }
            ShopBoughtGoodsData boughtData = BoughtGoodsList.Find(delegate (ShopBoughtGoodsData goods) { return goods.id.Equals(id); });
            if (boughtData == null)
            {
                return true;
            }
            return CanBuyCount(id) > 0;
        }

        /// <summary>
        /// Returns 0 when the id has no bought record, whatever the counter type.
        /// </summary>
        public int BoughtCount(long id, ShopBoughtGoodsData.BuyTimesType type)
        {
            ShopBoughtGoodsData boughtData = BoughtGoodsList.Find(delegate (ShopBoughtGoodsData goods) { return goods.id.Equals(id); });
            if (boughtData == null)
            {
                return 0;
            }
            return boughtData.timesDic[type];
        }

        /// <summary>
        /// Starts from max (99 by default) and lowers it by each non-zero remaining limit. Example:
        /// day limit 3 plus VIP 2, bought 4 today, gives 1. Player limit 0 is skipped. Server cap
        /// 10 with 7 bought gives 3. The result is min(99, 1, 3) = 1. The result can be 0 or
        /// negative once counts exceed the caps.
        /// </summary>
        public int CanBuyCount(long id, int max = 99)
        {
            ShopGoodsData goodsData = GoodsList.Find(delegate (ShopGoodsData goods) { return goods.id.Equals(id); });
            ShopBoughtGoodsData boughtData = BoughtGoodsList.Find(delegate (ShopBoughtGoodsData goods) { return goods.id.Equals(id); });
            //vip等级增加的购买上限
            int vipLimit = 0;
            // Only the current VIP level's config is read. The first row whose goods id matches
            // supplies the extra daily allowance.
            long[][] AffectShopGoodsBuyLimitArry = VIPModel.Inst.GetCurrentBaseConfig().AffectShopGoodsBuyLimit;
            // The column check looks only at the first row before every row is indexed at [0] and
            // [1].
            if (AffectShopGoodsBuyLimitArry.Length > 0 && AffectShopGoodsBuyLimitArry[0].Length > 1)
            {
                for (int i = 0; i < AffectShopGoodsBuyLimitArry.Length; ++i)
                {
                    long goodsId = AffectShopGoodsBuyLimitArry[i][0];
                    long limitCount = AffectShopGoodsBuyLimitArry[i][1];
                    if (id == goodsId)
                    {
                        vipLimit = (int)limitCount;
                        break;
                    }
                }
            }

            //剩余次数
            int dayLimitCount = goodsData.Config.limitCount[0];
            int playerLimitCount = goodsData.Config.limitCount[1];
            int activityLimitCount = goodsData.times_Service_Limit;
            // Negative limits are logged but still used in the arithmetic below.
            if (dayLimitCount < 0 || playerLimitCount < 0 || activityLimitCount < 0)
            {
                Debug.LogError("读取限购次数出错,有负值id:" + goodsData.Config.id);
            }
            // Added before the zero test below. A goods with a daily limit of 0 but a VIP
            // increment of 2 therefore becomes limited to 2 per day.
            if (vipLimit > 0)
            {
                dayLimitCount += vipLimit;
            }
            // A limit of 0 means that kind of limit does not apply; only non-zero limits can lower
            // max.
            if (dayLimitCount != 0)
            {
                dayLimitCount -= boughtData == null ? 0 : boughtData.timesDic[ShopBoughtGoodsData.BuyTimesType.day];
                max = Mathf.Min(max, dayLimitCount);
            }
            if (playerLimitCount != 0)
            {
                playerLimitCount -= boughtData == null ? 0 : boughtData.timesDic[ShopBoughtGoodsData.BuyTimesType.player];
                max = Mathf.Min(max, playerLimitCount);
            }
            if (activityLimitCount != 0)
            {
                activityLimitCount -= boughtData == null ? 0 : boughtData.timesDic[ShopBoughtGoodsData.BuyTimesType.service];
                max = Mathf.Min(max, activityLimitCount);
            }
            return max;
        }

        //最大购买限制
        public int MaxBuyCount(long id, int max = 99)
        {
            ShopGoodsData goodsData = GoodsList.Find(delegate (ShopGoodsData goods) { return goods.id.Equals(id); });
            //vip等级增加的购买上限
            int vipLimit = 0;
            long[][] AffectShopGoodsBuyLimitArry = VIPModel.Inst.GetCurrentBaseConfig().AffectShopGoodsBuyLimit;
            if (AffectShopGoodsBuyLimitArry.Length > 0 && AffectShopGoodsBuyLimitArry[0].Length > 1)
            {
                for (int i = 0; i < AffectShopGoodsBuyLimitArry.Length; ++i)
                {
                    long goodsId = AffectShopGoodsBuyLimitArry[i][0];
                    long limitCount = AffectShopGoodsBuyLimitArry[i][1];
                    if (id == goodsId)
                    {
                        vipLimit = (int)limitCount;
                        break;
                    }
                }
            }
            //剩余次数
            int dayLimitCount = goodsData.Config.limitCount[0];
            int playerLimitCount = goodsData.Config.limitCount[1];
            int activityLimitCount = goodsData.times_Service_Limit;
            if (dayLimitCount < 0 || playerLimitCount < 0 || activityLimitCount < 0)
            {
                Debug.LogError("读取限购次数出错,有负值id:" + goodsData.Config.id);
            }
            if (vipLimit > 0)
            {
                dayLimitCount += vipLimit;
            }
            if (dayLimitCount != 0)
            {
                max = Mathf.Min(max, dayLimitCount);
            }
            if (playerLimitCount != 0)
            {
                max = Mathf.Min(max, playerLimitCount);
            }
            if (activityLimitCount != 0)
            {
                max = Mathf.Min(max, activityLimitCount);
            }
            return max;
        }

        /// <summary>
        /// Prices are indexed by how many have already been bought under buyTimeType (daily by
        /// default), so each successive unit can cost more. Example: price [10,20,40] with 1
        /// already bought and buyCount 3 gives 20 + 40 + 40 = 100. A rebate of 0.8 then gives
        /// CeilToInt(80) = 80.
        /// </summary>
        public int OnNeedToCost(long id, bool needCalcRebate = true, int buyCount = 1, ShopBoughtGoodsData.BuyTimesType buyTimeType = ShopBoughtGoodsData.BuyTimesType.day)
        {
            ShopGoodsData goodsData = GoodsList.Find(delegate (ShopGoodsData goods) { return goods.id.Equals(id); });
            int boughtCount = 0;

            ShopBoughtGoodsData boughtData = BoughtGoodsList.Find(delegate (ShopBoughtGoodsData goods) { return goods.id.Equals(id); });
            if (boughtData != null)
            {
                boughtCount = boughtData.timesDic[buyTimeType];
            }
            int cost = 0;
            for (int i = 0; i < buyCount; i++)
            {
                // Past the end of the price table, every further unit costs the last price.
                if (goodsData.Config.price.Length <= boughtCount)
                {
                    boughtCount = goodsData.Config.price.Length - 1;
                }
                cost += goodsData.Config.price[boughtCount];
                boughtCount++;
            }
            // The rebate is applied once to the total and rounded up, so a cost of 101 at 0.8
            // gives CeilToInt(80.8) = 81.
            if (goodsData.IsInRebate && needCalcRebate)
            {
                float cost_f = cost * goodsData.Rebate;
                cost = Mathf.CeilToInt(cost_f);
            }
            return cost;
        }

        /// <summary>
        /// An existing record is updated through AddTimes. Otherwise a new record is built from sid
        /// and num with the four-argument constructor. GoodsList is not consulted.
        /// </summary>
        public void Buy(long sid, int num)
        {

            ShopBoughtGoodsData boughtdata = BoughtGoodsList.Find(delegate (ShopBoughtGoodsData goods) { return goods.id.Equals(sid); });
            if (boughtdata != null)
            {
                boughtdata.AddTimes(num);
                return;
            }
            BoughtGoodsList.Add(new ShopBoughtGoodsData(sid, num, 0, 0));
        }

        /// <summary>
        /// Delegates to ShopModel with this shop's type; this class keeps no timer of its own.
        /// </summary>
        public int OnGetRemainRefreshTime()
        {
            return ShopModel.Instance.OnGetRemainRefreshTime(shopType);
        }
    }

    /// <summary>
    /// One goods entry. Rebate, config and VIP data resolve against tables keyed by id, so id must
    /// be set before any of those members is read.
    /// </summary>
    public class ShopGoodsData
    {
        public long id;

        public bool hot;

        /// <summary>
        /// 0 means no rebate was set; the Rebate getter then returns the configured discount.
        /// </summary>
        private float rebate;

        public int rebateStartTime;

        public int rebateEndTime;

        /// <summary>
        /// Server-wide purchase cap copied in by the parse methods; 0 means no cap.
        /// </summary>
        public int times_Service_Limit;

        public int vipLevelLimit;

        public int Count = 1;

        /// <summary>
        /// Caches filled on first access; id must not change after that.
        /// </summary>
        private ShopGoodsConfig _config;

        private ItemConfig _goodsconfig;

        //当前物品折扣
        public float Rebate
        {
            get
            {
                // Only an exact 0 triggers the fallback. Any set value, including values of 1 or
                // more, is returned unchanged.
                if (rebate == 0.0F)
                {
                    return Config.Discount;
                }
                else
                {
                    return rebate;
                }
            }
            set
            {
                rebate = value;
            }
        }

        public long goodsId
        {
            get { return Config.goodsId; }
        }

        public ShopGoodsConfig Config
        {
            get
            {
                if (_config == null)
                {
                    // Looked up once per instance. Later changes to id do not reload the config.
                    _config = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(id);
                }

                return _config;
            }
        }

        public ItemConfig GoodsConfig
        {
            get
            {
                // Tables are checked in order: Item, then Role, then Equip, and the first
                // containing goodsId wins. If none contains it, the field stays null and the
                // lookup runs again on the next read.
                if (_goodsconfig == null)
                {
                    //ItemConfig获取
                    if (ConfigManager.Instance.Contains<ItemConfig>(goodsId))
                    {
                        _goodsconfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(goodsId);
                    }
                    //RoleConfig获取
                    else if (ConfigManager.Instance.Contains<RoleConfig>(goodsId))
                    {
                        _goodsconfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(goodsId);
                    }
                    //EquipConfig
                    else if (ConfigManager.Instance.Contains<EquipConfig>(goodsId))
                    {
                        _goodsconfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(goodsId);
                    }
                }

                return _goodsconfig;
            }
        }

        public ShopGoodsData()
        {
        }

        public ShopGoodsData(long id, bool hot, float rebate)
        {
            this.id = id;
            this.hot = hot;
            this.Rebate = rebate;
        }

        public string GetRebateStr
        {
            get
            {
                // The rebate is scaled to tenths and truncated: 0.85f gives 8, and 0.8f gives 8. A
                // localized suffix is then appended.
                return ((int)(Rebate * 10)) + Lang.get("Shop_zhe");
            }
        }

        private bool HasRebate
        {
            // True for any value below 1.0 except exactly 0, so 1.0 (full price) counts as no
            // rebate.
            get { return Rebate < 1.0F && Rebate != 0.0F; }
        }

        public bool IsInRebate
        {
            get
            {
                // With rebateEndTime > 0 the rebate applies only inside [start, end]. Otherwise it
                // is open-ended from start, and a start of 0 means it has always begun.
                int curTime = TimeKit.GetSecondTime();
                if (this.rebateEndTime > 0)
                {
                    return this.HasRebate && this.rebateStartTime <= curTime && this.rebateEndTime >= curTime;
                }
                return this.HasRebate && this.rebateStartTime <= curTime;
            }
        }

        public bool IsInRebateLimitTime
        {
            // True only for a rebate that is active now and has an end time.
            get { return this.IsInRebate && this.rebateEndTime > 0; }
        }

        public int VipLevelLimitBuy
        {
            get
            {
                return this.Config.vipLevelLimit;
            }
        }

        /// <summary>
        /// 是不是限制购买的物品
        /// </summary>
        public bool IsLimitBuy
        {
            get
            {
                // Limited if any VIP increment exists for this goods, or if the config daily and
                // lifetime limits plus the server cap sum to more than 0.
                bool ret = this.IsVipLimitBuy || (Config.limitCount[0] + Config.limitCount[1] + times_Service_Limit > 0);
                return ret;
            }
        }

        public bool IsVipLimitBuy
        {
            get
            {
                return GetVipLimitDic.Count > 0;
            }
        }

        /// <summary>
        /// 当前可购买的VIP等级
        /// </summary>
        public int canBuyVipLv = -1;//为-1表示没计算过
        /// <summary>
        /// 0 when no VIP config affects this goods. Otherwise it is the first key of the VIP map as
        /// enumerated, which is the position of the lowest VIP config that adds an allowance.
        /// </summary>
        public int CanBuyVipLv
        {
            get
            {
                if (this.canBuyVipLv != -1)
                {
                    return this.canBuyVipLv;
                }

                if (GetVipLimitDic.Count == 0)
                {
                    this.canBuyVipLv = 0;
                }
                else
                    this.canBuyVipLv = new List<int>(GetVipLimitDic.Keys)[0];
                return this.canBuyVipLv;
            }
        }

        public bool IsRoleCardShopData()
        {
            return GoodsConfig.bagType == 4;
        }

        public bool IsRoleCardPartShopData()
        {
            return GoodsConfig.bagType == 1;
        }

        #region vip配置表影响sid的购买次数需求

        /// <summary>
        /// Key is the position in the VipConfig sid array; value is that config's extra purchase
        /// allowance for this goods id.
        /// </summary>
        private Dictionary<int, int> vipLimitDic;//vip等级和对应的限制购买需求增量，升级用

        //vip配置表是递增的
        private void InitVipLimitDic()
        {
            // Each VipConfig adds at most one entry, taken from its first row with a matching
            // goods id. Keys come from the loop counter, so Add never sees a duplicate.
            vipLimitDic = new Dictionary<int, int>();
            long[] vipSids = ConfigManager.Instance.GetConfigSidDic<VipConfig>();

            for (int vSid = 0; vSid < vipSids.Length; ++vSid)
            {
                VipConfig vipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(vipSids[vSid]);
                long[][] AffectShopGoodsBuyLimitArry = vipConfig.AffectShopGoodsBuyLimit;
                if (AffectShopGoodsBuyLimitArry.Length > 0 && AffectShopGoodsBuyLimitArry[0].Length > 1)
                {
                    for (int i = 0; i < AffectShopGoodsBuyLimitArry.Length; ++i)
                    {
                        long goodsId = AffectShopGoodsBuyLimitArry[i][0];
                        if (this.id == goodsId)
                        {
                            int limitCount = (int)AffectShopGoodsBuyLimitArry[i][1];
                            vipLimitDic.Add(vSid, limitCount);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Built on first access and cached; VIP configs loaded later are not reflected.
        /// </summary>
        public Dictionary<int, int> GetVipLimitDic
        {
            get
            {
                if (vipLimitDic == null)
                {
                    InitVipLimitDic();
                }
                return vipLimitDic;
            }
        }

        /// <summary>
        /// Walks the keys in the ascending order they were inserted and tracks the allowance at or
        /// below the player's VipLv. It returns the first higher key whose allowance is larger.
        /// Example: {2:1, 5:1, 7:3} with VipLv 3 gives (7, 3). If nothing is higher, it returns
        /// false and the default pair.
        /// </summary>
        public bool GetNextVipLimit(out KeyValuePair<int , int> _OutValue)
        {
            _OutValue = new KeyValuePair<int, int>();
            if (!IsVipLimitBuy)
            {
                return false;
            }

            List<int> vipLvc = new List<int>(GetVipLimitDic.Keys);
            int _preValue = 0;
            for (int i = 0; i < vipLvc.Count; i++)
            {
                var key = vipLvc[i];
                if (key <= PlayerModel.Inst.VipLv)
                {
                    _preValue = GetVipLimitDic[key];
                }
                else
                {
                    if (key > PlayerModel.Inst.VipLv && GetVipLimitDic[key] > _preValue)
                    {
                        _preValue = GetVipLimitDic[key];
                        _OutValue = new KeyValuePair<int, int>(key, _preValue);
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

    }
}
