
/*
 * Read-only config rows for player levels, icons and VIP tiers. UserConfig also answers string
 * lookups through IStringDataSource, which returns its exp value by key.
 */
namespace GameLib
{
    public class UserConfig : HonorCore.Config.Config, IStringDataSource
    {
        /// <summary>
        /// 玩家经验
        /// </summary>
        public readonly int Exp;

        /// <summary>
        /// PVE活跃体力上限
        /// </summary>
        public readonly int MaxPvePoint;

        /// <summary>
        /// PVP活跃体力上限
        /// </summary>
        public readonly int MaxPvpPoint;

        /// <summary>
        /// 恢复PVE体力时间(秒)
        /// </summary>
        public readonly int PveRecoveryInterval;

        /// <summary>
        /// 恢复PVP体力时间(秒)
        /// </summary>
        public readonly int PvpRecoveryInterval;

        /// <summary>
        /// 恢复繁荣度时间(秒) 
        /// </summary>
        public readonly int FlourishRecoveryInterval;

        /// <summary>
        /// 资源上限
        /// </summary>
        public readonly int ResCountLimit;

        /// <summary>
        /// 镇赏金每日次数
        /// </summary>
        public readonly int MapTownTaskCount;

        /// <summary>
        /// 镇赏金单次放弃最大数量
        /// </summary>
        public readonly int MapTownTaskAbandonCount;

        public readonly int MapTownDonateCount;

        public readonly int LevelLimit;

        public readonly int battleRoleNumber;

        [ServerSplit("|", "split|,")]
        public readonly int[][] sorce;


        /// <summary>
        /// Only the key "Exp" is recognised, and it returns the field as text (Exp 120 gives
        /// "120"). Any other key falls through to null.
        /// </summary>
        public string GetUpgradeExp(string str)
        {
            switch (str)
            {
                case "Exp":
                    return Exp.ToString();
            }
            return null;
        }
    }

    /// <summary>
    /// Icon row flagging whether the icon is a card and which sex it belongs to.
    /// </summary>
    public class UserIconConfig : HonorCore.Config.Config
    {
        public readonly bool isCard;
        public readonly PlayerSex sex;
    }

    /// <summary>
    /// VIP tier row holding an exp value and a worship time value.
    /// </summary>
    public class UserVipConfig : HonorCore.Config.Config
    {
        public readonly int exp;
        public readonly int worshipTime;
    }
}
