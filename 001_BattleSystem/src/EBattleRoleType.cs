namespace BattleSystem
{
    /// <summary>
    /// 战斗角色类型 (the battle statistics read them as numbers: 0 a hero, 2 a dragon)
    /// </summary>
    public enum EBattleRoleType
    {
        Chief,          // 武将(统领), leads a phalanx of troops
        Troop,          // 武将所带士兵
        Loong,          // 军团(计谋)施法者
        Wall,           // 城墙
        Juma,           // 拒马
        WallBowMan,     // 城墙弓手
        TroopToJuma,    // 拒马/城墙所带士兵
        Bullt,          // 子弹
        BOSS,
        Barrier,
        CAKE,
        Mejia,
        SceneObject,
        SceneProp,
        GoalArrow,
        None,
    }
}
