namespace GameLib
{
    /// <summary>
    /// 属性加成来源枚举
    /// </summary>
    public enum AddAttrSource
    {
        /// <summary>
        /// 默认值 无来源
        /// </summary>
        None,
        /// <summary>
        /// 科技
        /// </summary>
        Technology,
        
        /// <summary>
        /// 繁荣度-当前值
        /// </summary>
        Flourish_CurValue,

        /// <summary>
        /// 繁荣度-Debuff
        /// </summary>
        Flourish_Debuff,

        /// <summary>
        /// 官品
        /// </summary>
        Official,

        /// <summary>
        /// 赛季
        /// </summary>
        Season,

        /// <summary>
        /// vip
        /// </summary>
        Vip,

        /// <summary>
        /// pvp科技加成
        /// </summary>
        SocialTech,

        /// <summary>
        /// BUFF
        /// </summary>
        Buff,

        /// <summary>
        /// 活动BUFF
        /// </summary>
        ActivityBuff,

        /// <summary>
        /// resSkin
        /// </summary>
        ResSkin,
    }
}
