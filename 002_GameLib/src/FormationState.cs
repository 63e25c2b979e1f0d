namespace GameLib
{
    /// <summary>
    /// What a team is doing, as the client shows it. FormationManager.ServerStateToFormationState
    /// maps the server's FormationServerState onto these. Values follow member order from 0.
    /// </summary>
    public enum FormationState
    {
        Idle,                                   //空闲,在城内
        NotEdited,                              //未编队
        Garrison,                               //驻防
        March,                                  //行军
        March_GoBack,                           //返回
        Collect,                                //采集
        HelpDefense,                            //协防
        HelpDefenseAndRole,
        Mapcity_Defense,                        //城池驻守
        Mapcity_DefenseAndRole,
        Mapcity_DefenseAndDefenderRole,
        Mapcity_OtherDefenseAndDefenderRole,
        MapBuidingDefense,                      //领地建筑驻守
        MapBuidingDefenseAndRole,
        MapBuidingDefenseAndDefenderRole,
        Patrol,                                 //巡逻
        LookBrid,                               //侦查
        LookBrid_GoBack,
        JiJieXingJunZhong,                      //集结行军中
        JiJieDengDai,                           //集结等待
        JiJieDaGuai,                            //集结打怪
        TransPort,                              //运输
        StayInCity,
        /// <summary>
        /// One above the last state; an upper bound, not a state.
        /// </summary>
        end,
    }
}
