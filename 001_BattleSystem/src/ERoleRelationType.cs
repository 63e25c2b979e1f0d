namespace BattleSystem
{
    /// <summary>
    /// 角色关系: which roles a skill or effect reaches, seen from the caster. The hundreds group
    /// them; 300 to 399 are the phalanx relations, which give chiefs that stand for their whole
    /// phalanx (BattleUtils.BattleTargetSort adds the troops after sorting).
    /// </summary>
    public enum ERoleRelationType
    {
        Self = 0,                       // 自己
        SelfChief = 1,                  // 自己的统领
        SelfPhalanx = 2,                // 自己的方阵
        SelfLoong = 3,                  // 己方军团
        Target = 4,                     // 当前目标
        TargetPhalanx = 5,              // 目标方阵

        Allies = 100,                   // 友方
        AlliesExceptSelf = 101,         // 除自己外的友方
        AlliesChief = 102,              // 友方统领
        AlliesExceptSelfChief = 103,    // 除自己外的友方统领
        AlliesRaceType = 104,           // 指定种族的友方
        AlliesSoldierType = 105,        // 指定兵种的友方

        Enemy = 200,                    // 敌方
        EnemyChief = 201,               // 敌方统领
        EnemyLoong = 202,               // 敌方军团
        EnemyRaceType = 203,            // 指定种族的敌方
        EnemySoldierType = 204,         // 指定兵种的敌方

        AlliesPhalanx = 300,            // 友方方阵
        AlliesExceptSelfPhalanx = 301,  // 除自己外的友方方阵
        EnemyPhalanx = 302,             // 敌方方阵
        AllPhalanx = 303,               // 所有方阵
        AllExceptSelfPhalanx = 304,     // 除自己外所有方阵

        AllChief = 400,                 // 所有统领
        AllExceptSelf = 401,            // 除自己外所有
        AllExceptSelfChief = 402,       // 除自己外所有统领
    }
}
