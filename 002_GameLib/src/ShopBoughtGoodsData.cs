/*
 * Records how many times one shop entry has been bought, counted per day, per player and
 * server-wide, and decides whether another purchase is allowed. Both constructors fill timesDic
 * with a zero for every BuyTimesType before any count is touched, because AddTimes and CanBuy
 * index the dictionary directly. The shop-entry config and item config are looked up on first
 * access and cached. CanBuy checks the server limit, then the player limit, then a daily limit
 * that a matching VIP table row can replace, and stops at the first limit reached.
 */
namespace GameLib
{
    using HonorCore;
    using HonorCore.Config;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class ShopBoughtGoodsData
    {
        public long id;//商店物品id,对应ShopGoods表
        /// <summary>
        /// The keys are fixed by InitTimesDic, and every count starts at zero.
        /// </summary>
        public Dictionary<BuyTimesType, int> timesDic;//已购买次数 
        /// <summary>
        /// This is compared only when it is above zero, so negative values also leave the server
        /// count unchecked.
        /// </summary>
        public int times_Service_Limit;//该条目已服务器购买次数上限，为0表示不限

        /// <summary>
        /// Filled by Config on first read using the current id; a later change to id does not
        /// reload it.
        /// </summary>
        private ShopGoodsConfig _config;//商店条目配置
        private ItemConfig _goodsconfig;//物品条目配置

        public long goodsId { get { return Config.goodsId; } }
        /// <summary>
        /// Creates a new dictionary, so calling this again resets all counts to zero.
        /// </summary>
        public void InitTimesDic()
        {
            timesDic = new Dictionary<BuyTimesType, int>();
            Array buyTimetype = Enum.GetValues(typeof(BuyTimesType));
            for (int i = 0; i < buyTimetype.Length; i++)
            {
                BuyTimesType type = (BuyTimesType)buyTimetype.GetValue(i);
                timesDic.Add(type, 0);
            }
        }
        /// <summary>
        /// 给该条目添加已购买次数
        /// </summary>
        public void AddTimes(int times = 1)
        {
            // A zero or negative amount only logs a warning and leaves every counter unchanged.
            if (times <= 0)
            {
                Log.Warning(new string[] { "添加道具已购买次数错误:" + times });
                return;
            }
            timesDic[BuyTimesType.day] += times;
            timesDic[BuyTimesType.player] += times;
            timesDic[BuyTimesType.service] += times;
        }
        /// <summary>
        /// 商店条目策划配置数据
        /// </summary>
        public ShopGoodsConfig Config
        {
            get
            {
                if (this._config == null)
                {
                    this._config = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(this.id, (VaryingExtension)null);
                }
                return this._config;
            }
        }
        /// <summary>
        /// 道具配置数据
        /// </summary>
        public ItemConfig GoodsConfig
        {
            get
            {
                if (this._goodsconfig == null)
                {
                    this._goodsconfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(this.goodsId, (VaryingExtension)null);
                }
                return this._goodsconfig;
            }
        }
        /// <summary>
        /// 检查货物是否能够购买(小于0表示无限购买)
        /// </summary>
        public bool CanBuy(bool needHint = false, string HintAddition = "")
        {
            // The first check compares the server-wide count with times_Service_Limit; each hint
            // appears only when needHint is set.
            if (this.times_Service_Limit > 0 && timesDic[BuyTimesType.service] >= times_Service_Limit)
            {
                if (needHint)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("ShopModel_1", new object[0]), 0.5f, 0.0f, false);
                }
                return false;
            }
            // limitCount[1] is the per-player cap and limitCount[0] the daily cap; either cap is
            // skipped when it is not positive.
            if (this.Config.limitCount[1] > 0 && timesDic[BuyTimesType.player] >= this.Config.limitCount[1])
            {
                if (needHint)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("ShopModel_2", new object[0]), 0.5f, 0.0f, false);
                }
                return false;
            }
            int maxBuyNum = 0;
            // Rows are read as [shop entry id, daily cap] and the first matching row wins; the
            // table is skipped if it is empty or its first row has fewer than two values.
            long[][] vipconfig = VIPModel.Inst.GetCurrentBaseConfig().AffectShopGoodsBuyLimit;
            if (vipconfig.Length != 0 && vipconfig[0].Length > 1)
            {
                for (int i = 0; i < vipconfig.Length; i++)
                {
                    if (this.id == vipconfig[i][0])
                    {
                        maxBuyNum = (int)vipconfig[i][1];
                        break;
                    }
                }
            }
            // A positive VIP cap replaces limitCount[0]: with limitCount[0] at 5, a VIP cap of 8
            // and 6 bought today, the purchase is still allowed.
            if (maxBuyNum > 0)
            {
                if (timesDic[BuyTimesType.day] >= maxBuyNum)
                {
                    if (needHint)
                    {
                        string nameStr = ColorTools.HandlerTextAddColorForquality(GoodsConfig.quality, GoodsConfig.name);
                        PopViewManager.Instance.ShowFloatView(nameStr + Lang.get("ShopModel_3", new object[0]) + HintAddition, 0.5f, 0.0f, false);
                    }
                    return false;
                }
            }
            else if (this.Config.limitCount[0] > 0 && timesDic[BuyTimesType.day] >= this.Config.limitCount[0])
            {
                if (needHint)
                {
                    string nameStr = ColorTools.HandlerTextAddColorForquality(GoodsConfig.quality, GoodsConfig.name);
                    PopViewManager.Instance.ShowFloatView(nameStr + Lang.get("ShopModel_3", new object[0]) + HintAddition, 0.5f, 0.0f, false);
                }
                return false;
            }
            return true;
        }
        public ShopBoughtGoodsData()
        {
            InitTimesDic();
        }
        public ShopBoughtGoodsData(long id, int times_day, int times_player = 0, int times_service = 0)
        {
            InitTimesDic();
            this.id = id;
            this.timesDic[BuyTimesType.day] = times_day;
            // Each count is raised to at least the one before it: day 3, player 1, service 0 give
            // day 3, player 3, service 1, because service is compared with the passed
            // times_player.
            this.timesDic[BuyTimesType.player] = Mathf.Max(times_day, times_player);
            this.timesDic[BuyTimesType.service] = Mathf.Max(times_player, times_service);
        }
        public enum BuyTimesType : int
        {
            day = 0,
            player = 1,
            service = 2,
        }
    }
}
