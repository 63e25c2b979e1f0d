namespace BattleSystem
{
    /// <summary>
    /// 行为类型: the key of a role's behaviors. None (the default) means no particular behavior.
    /// </summary>
    public enum EBehaviorType
    {
        None,
        Idle,                   // 待机
        Move,                   // 向目标移动
        MoveTo,                 // 向目的地移动
        Attack,                 // 普攻
        SuperSkill,             // 战法
        StartSkill,             // 开场技
        Death,                  // 死亡
        UncontrollableBehavior, // 失控
        Attack_Skill,
        ChiefStrengthenSkill,
        TroopStrengthenSkill,
    }
}
