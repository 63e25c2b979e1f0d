namespace GameLib
{
    /// <summary>
    /// 建筑冒泡状态
    /// </summary>
    public enum BuildingBubbleState
    {
        /// <summary>
        /// Values are positional from 0, so add new states at the end to keep existing values.
        /// </summary>
        CanFreeFete,           //可免费祭祀
        CanFreeLottery,        //可免费抽签
        CanTreat,              //可医治
        InTreat,               //正在医治
        InRecruit,             //正在征兵
        CanRecruit,            //可征兵
        InTechnology,          //正在科研
        InDefensiveWall,       //正在修建防御墙
        Idle,                  //空闲,可进新科技或升级新防御墙
        SpeedQueue,            //队列加速剩余时间小于5分钟
        AskSociatyHelp,        // 联盟建筑求援
        OnceKeySociatyHelp,    // 联盟建筑一键捐献
        GetAward,              // 邮件可获取奖励
        Receive,               // 邮件可领取
        GetOnlineAward,        // 可领取在线礼包 
        CanUpgrade,            // 新手引导升级建筑
        CanGoFormation,        // 可前往布阵（主城 兵营建筑）
    }
}
