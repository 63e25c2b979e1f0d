namespace GameLib
{
    #region 联盟配置表
    //联盟配置
    public class SociatySystemConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 军团所需经验值(表里的)
        /// </summary>
        public readonly int exp;

        /// <summary>
        /// 军团成员上限
        /// </summary>
        public readonly int maxMember;

        /// <summary>
        /// 军团幅会长上限
        /// </summary>
        public readonly int maxFuHuiZhang;

        /// <summary>
        /// 成员晋升军官系数（单人贡献/平均数）
        /// </summary>
        public readonly int EliteCoefficient;

        /// <summary>
        /// 军团单座城市持有上限
        /// </summary>
        public readonly int MaxCityCount;

        /// <summary>
        /// 军团每日弃占城市次数上限
        /// </summary>
        public readonly int DayGiveUpCityCount;

        /// <summary>
        /// 军团领地弃占间隔时间
        /// </summary>
        public readonly int GiveUpCityTime;

        /// <summary>
        /// 军团个人捐献经验值上限
        /// </summary>
        public readonly int maxDonateExp;
        /// <summary>
        /// 军团个人捐献科技值上限
        /// </summary>
        public readonly int maxDonateTec;

        /// <summary>
        /// 荫眷玩家上下限
        /// </summary>     
        public readonly int teamRoleNumber;
    }
    #endregion
}
