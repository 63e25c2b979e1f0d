namespace GameLib
{
    /// <summary>
    /// Feature ids: each value is the id of its FuncOpenConfig row (the unlock conditions).
    /// </summary>
    public enum FUNCTION_ID
    {
        Map = 1,                    //世界地图
        NormalLevel = 2,            //普通关卡
        EleteLevel = 3,             //精英关卡
        Hero_Equip = 4,             //武将装备
        Equip_Strength = 5,         //装备强化
        HeroSkillUp = 6,            //武将技能升级
        HeroPalace = 7,             //神器
        SoldierStrengthen = 8,      //兵种强化
        SociatySystem = 9,          //军团
        SociatySystem_Task = 10,    //军团任务
        ActivityTask = 11,          //活动任务
        EmperorTask = 12,           //帝王任务
        Team_Switch = 13,           //组队
        MagicDragonCrest = 14,      //魔龙纹章
        Battle_SpeedUp = 15,        //战斗加速
    }
}
