/*
 * Numbers each server-side team state from 0 to 35 with no gaps. Most missions take a run of
 * march, stay and go-back values: collect is 4 and 5, help defense is 6, 7 and 8, and a map city
 * is 9, 10 and 11.
 */
namespace GameLib
{
    /// <summary>
    /// A team's state as the server sends it (an integer in the army records).
    /// FormationManager.ServerStateToFormationState turns it into a FormationState.
    /// </summary>
    public enum FormationServerState
    {
        Idle = 0,
        March = 1,                      //出征行军
        March_GoBack = 2,               //出征返回
        Garrison = 3,                   //驻防
        Collect = 4,                    //采集
        Collect_GoBack = 5,             //采集返回
        HelpDefense_March = 6,          //协防行军
        HelpDefense = 7,                //协防
        HelpDefense_GoBack = 8,         //协防返回
        Map_City_March = 9,             //向城池行军
        Mapcity_Defense = 10,           //城池驻守
        Map_City_GoBack = 11,           //城池返回
        Map_Patrol_March = 12,          //巡逻行军
        Map_Patrol1 = 13,               //巡逻
        /// <summary>
        /// Patrol has seven go-back values, 14 to 20, after the patrol state at 13.
        /// </summary>
        Map_Patrol_GoBack1 = 14,
        Map_Patrol_GoBack2 = 15,
        Map_Patrol_GoBack3 = 16,
        Map_Patrol_GoBack4 = 17,
        Map_Patrol_GoBack5 = 18,
        Map_Patrol_GoBack6 = 19,
        Map_Patrol_GoBack7 = 20,
        Map_In_To_Out_Fight = 21,
        MapBuilding_Def_March = 22,     //领地建筑防守行军
        MapBuilding_Atk_March = 23,     //领地建筑进攻行军
        MapBuilding_HelpDefense = 24,   //领地建筑驻守
        LookBrid = 25,                  //侦查
        LookBrid_GoBack = 26,
        /// <summary>
        /// The rally states run from 27 to 31.
        /// </summary>
        JiJieXingJunZhong = 27,         //集结行军中
        JiJieDengDai = 28,              //集结等待
        JiJieDaGuai = 29,               //集结打怪
        JiJieFanHui = 30,               //集结返回
        JiJieDaGuaiFanHui = 31,         //集结打怪返回
        Sociaty_Armament_March = 32,    //军团军备行军
        TransPortDepart = 33,           //运输出发
        TransPortBack = 34,             //运输返回
        OnDragonHole = 35,              //龙穴
    }
}
