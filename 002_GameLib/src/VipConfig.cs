namespace GameLib
{
    /// <summary>
    /// Exposes level and experience as strings through IStringDataSource.
    /// </summary>
    public class VipConfig : HonorCore.Config.Config, IStringDataSource
    {
        /// <summary>
        /// VIp经验
        /// </summary>
        public readonly int VipExp;

        /// <summary>
        /// 快速满经验魔晶数
        /// </summary>
        public readonly int NeedIngot;
        /// <summary>
        /// 快速满经验RMB数
        /// </summary>
        public readonly int NeedRMB;
        /// <summary>
        /// VIP描述
        /// </summary>
        public readonly string Description;
        /// <summary>
        /// VIP等级奖励数
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly string[][] LVUPDescription;
        /// <summary>
        /// 7级后显示字段
        /// </summary>
        public readonly string[][] VIPDes;
        /// <summary>
        /// 增加城池建筑序列
        /// </summary>
        public readonly int BuildingQueue;

        /// <summary>
        /// 免费速度时间
        /// </summary>
        public readonly int FreeSpeedTime;

        /// <summary>
        /// 体力上限
        /// </summary>
        public readonly int StaminaLimit;

        /// <summary>
        /// 战魂上限
        /// </summary>
        public readonly int TokenLimit;

        /// <summary>
        /// 商品购买上限
        /// </summary>
        public readonly long[][] AffectShopGoodsBuyLimit;

        /// <summary>
        /// 每日任务刷新次数
        /// </summary>
        public readonly int DailtyTaskResetCount;

        /// <summary>
        /// 膜拜简易上魔晶数
        /// </summary>
        public readonly int WorshipIngotCount;

        /// <summary>
        /// 搜集次数
        /// </summary>
        public readonly int CoordCollectCount;

        /// <summary>
        /// 购买副本次数
        /// </summary>
        public readonly int DuplicateBuyCount;

        /// <summary>
        /// 行军速度
        /// </summary>
        public readonly int ArmySpeedTime;

        /// <summary>
        /// 升级可领取opeinCount
        /// </summary>
        public readonly int WorshipCount;

        /// <summary>
        /// 升级等级奖励礼包
        /// </summary>
        public readonly int levelReset;
        /// <summary>
        /// 升级可领取礼包ID
        /// </summary>
        public readonly long GiftBag;

       

        /// <summary>
        ///  保护增加值
        /// </summary>
        public readonly long AttrAddition;
        /// <summary>
        /// 任务增加值
        /// </summary>
        public readonly int MapTownTaskCountAddition;
        /// <summary>
        /// 任务弃置增加值
        /// </summary>
        public readonly int MapTownTaskAbandonCountAddition;
        /// <summary>
        /// 是否影响战力计算
        /// </summary>
        public readonly bool ifChangeFightValue;
        /// <summary>
        /// 需要最大玩家模式
        /// </summary>
        public readonly int NeedLargerMapInfoSize;
        /// <summary>
        /// 世界聊天间隔时间
        /// </summary>
        public readonly int worldChatTime;

        /// <summary>
        /// 发送十条信件后，每条需要松的间隔时间，单位几分几秒
        /// </summary>
        public readonly int lockNumber;

        /// <summary>
        /// 可捐献经验次数
        /// </summary>
        public readonly int DonateCount;
        /// <summary>
        /// 交易码头数量
        /// </summary>
        public readonly int TradeDockNum;

        public string GetUpgradeExp(string key)
        {
            switch (key)
            {
                case "lv":
                    // The level is the row id itself.
                    return id.ToString();
                case "Exp":
                    return VipExp.ToString();
                default:
                    // Unknown keys return null.
                    return null;
            }
        }
    }
}
