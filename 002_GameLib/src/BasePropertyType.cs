namespace GameLib
{
    /// <summary>
    /// Starts at 1 and every following member counts on from the one before. Inserting a member
    /// renumbers every later entry.
    /// </summary>
    public enum BasePropertyType
    {
        /// <summary>
        /// 血量
        /// </summary>
        hp = 1,
        /// <summary>
        /// 血量上限
        /// </summary>
        max_Hp,
        /// <summary>
        /// 攻击
        /// </summary>
        attack,
        /// <summary>
        /// 怒气
        /// </summary>
        anger,
        /// <summary>
        /// 血量百分比
        /// </summary>
        per_Hp,
        /// <summary>
        /// 命中
        /// </summary>
        per_Hit,
        /// <summary>
        /// 闪避
        /// </summary>
        per_Dodge,
        /// <summary>
        /// 暴击
        /// </summary>
        per_Crit,
        /// <summary>
        /// 暴击率抵抗
        /// </summary>
        per_antiCrit,
        /// <summary>
        /// 暴击伤害
        /// </summary>
        per_HurtCrit,
        /// <summary>
        /// 抵抗暴击伤害
        /// </summary>
        per_antiCritHurt,
        /// <summary>
        /// 减少伤害
        /// </summary>
        hurt_Reduce,
        /// <summary>
        /// 伤害减免
        /// </summary>
        per_antiHurt,
        /// <summary>
        /// 真实伤害
        /// </summary>
        hurt_Real,
        /// <summary>
        /// 攻击时回血
        /// </summary>
        hp_Resume_Attack,
        /// <summary>
        /// 吸血
        /// </summary>
        per_HPVampire,
        /// <summary>
        /// 攻击时回怒气
        /// </summary>
        anger_Resume_Attack,
        /// <summary>
        /// 无视防御
        /// </summary>
        per_AntiDamage,
        /// <summary>
        /// 增加伤害
        /// </summary>
        per_AddHurt,
        /// <summary>
        /// 攻击加成
        /// </summary>
        per_attack,
        /// <summary>
        /// 减伤加成
        /// </summary>
        per_reduce_hurt,
        /// <summary>
        /// 兵种战力加成
        /// </summary>
        per_all,
        /// <summary>
        /// 我方武将觉醒后攻击加成
        /// </summary>
        team_attack,
        /// <summary>
        /// 我方武将觉醒后减伤加成
        /// </summary>
        team_reduce_hurt,
        /// <summary>
        /// 我方武将觉醒后生命加成
        /// </summary>
        team_hp,
        /// <summary>
        /// 我方武将觉醒后命中加成
        /// </summary>
        team_rate_hit,
        /// <summary>
        /// 我方武将觉醒后闪避加成
        /// </summary>
        team_rate_dodge,
        /// <summary>
        /// 我方武将觉醒后暴击加成
        /// </summary>
        team_rate_crit,
        /// <summary>
        /// 我方武将觉醒后抗暴击加成
        /// </summary>
        team_rate_anticrit,

        /// <summary>
        /// 我方武将攻击比例加成
        /// </summary>
        team_per_attack,

        /// <summary>
        /// 我方武将减伤比例加成
        /// </summary>
        team_per_reduce_hurt,

        /// <summary>
        /// 我方武将生命比例加成
        /// </summary>
        team_per_hp,
        /// <summary>
        /// 我方兵阵觉醒后攻击加成
        /// </summary>
        formation_attack,
        /// <summary>
        /// 我方兵阵觉醒后减伤加成
        /// </summary>
        formation_reduce_hurt,
        /// <summary>
        /// 我方兵阵觉醒后生命加成
        /// </summary>
        formation_hp,
        /// <summary>
        /// 我方兵阵觉醒后命中加成
        /// </summary>
        formation_rate_hit,
        /// <summary>
        /// 我方兵阵觉醒后闪避加成
        /// </summary>
        formation_rate_dodge,
        /// <summary>
        /// 我方兵阵觉醒后暴击加成
        /// </summary>
        formation_rate_crit,
        /// <summary>
        /// 我方兵阵觉醒后抗暴击加成
        /// </summary>
        formation_rate_anticrit,

        /// <summary>
        /// 我方所有武将增加伤害百万分比
        /// </summary>
        team_per_AddHurt,

        /// <summary>
        /// 我方所有兵阵增加伤害百万分比
        /// </summary>
        formation_per_AddHurt,

        /// <summary>
        /// 我方所有武将增加伤害百万分比
        /// </summary>
        team_per_AntiHurt,

        /// <summary>
        /// 我方所有兵阵增加伤害百万分比
        /// </summary>
        formation_per_AntiHurt,

        /// <summary>
        /// 我方兵阵觉醒后攻击加成
        /// </summary>
        formation_per_attack,

        /// <summary>
        /// 我方兵阵觉醒后减伤加成
        /// </summary>
        formation_per_reduce_hurt,

        /// <summary>
        /// 我方兵阵觉醒后生命加成
        /// </summary>
        formation_per_hp,

        /// <summary>
        /// 我方武将觉醒后攻击加成
        /// </summary>
        team_eva_attack,
        /// <summary>
        /// 我方武将觉醒后减伤加成
        /// </summary>
        team_eva_reduce_hurt,
        /// <summary>
        /// 我方武将觉醒后生命加成
        /// </summary>
        team_eva_hp,
        /// <summary>
        /// 我方武将觉醒后命中加成
        /// </summary>
        team_eva_rate_hit,
        /// <summary>
        /// 我方武将觉醒后闪避加成
        /// </summary>
        team_eva_rate_dodge,
        /// <summary>
        /// 我方武将觉醒后暴击加成
        /// </summary>
        team_eva_rate_crit,
        /// <summary>
        /// 我方武将觉醒后抗暴击加成
        /// </summary>
        team_eva_rate_anticrit,

        /// <summary>
        /// 我方兵阵觉醒后攻击加成
        /// </summary>
        team_eva_per_attack,

        /// <summary>
        /// 我方兵阵觉醒后减伤加成
        /// </summary>
        team_eva_per_reduce_hurt,

        /// <summary>
        /// 我方兵阵觉醒后生命加成
        /// </summary>
        team_eva_per_hp,
        /// <summary>
        /// 我方所有武将增加伤害百万分比
        /// </summary>
        team_eva_per_AddHurt,

        /// <summary>
        /// 我方所有兵阵增加伤害百万分比
        /// </summary>
        team_eva_per_AntiHurt,
    }
}
