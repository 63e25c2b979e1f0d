///<summary>
///Time: 2019-12-27-17:47:49  Generate by ToolAutoVerify.AutoClassPart
///</summary>
using HonorCore.Config;
using GameLib;

namespace BattleSystem
{
    /// <summary>
    /// Fields are readonly and filled by the config loader; only CollisionRadius has a default,
    /// 0.9, when the table gives none.
    /// </summary>
    public class BattleRoleConfig : Config
    {
        /// <summary>
        /// 名字
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// 攻击行为
        /// </summary>
        public readonly BattleBehaviorConfig Attack;

        /// <summary>
        /// 全局效果
        /// </summary>
        public readonly BattleEffectConfig[] GlobalEffects;

        /// <summary>
        /// 突破行为
        /// </summary>
        public readonly BattleBehaviorConfig StarSkill;

        /// <summary>
        /// 人物兵种类型（步兵，骑兵，弓兵）
        /// </summary>
        public readonly SoldierType ArmsType;

        /// <summary>
        /// 战法攻击行为
        /// </summary>
        public readonly BattleBehaviorConfig TroopAttack;

        /// <summary>
        /// 碰撞半径（兵团使用）
        /// </summary>
        public readonly double TroopCollisionRadius;

        /// <summary>
        /// 兵对应SoldierConfig的id，详见upt_soldier的代码sid（兵团专用）
        /// </summary>
        public readonly long[] TroopSids;

        /// <summary>
        /// 兵团使用的表头
        /// </summary>
        public readonly long tcid;

        /// <summary>
        /// 四大种族
        /// </summary>
        public readonly ERaceType raceType;

        /// <summary>
        /// 碰撞半径
        /// </summary>
        public readonly double CollisionRadius = 0.9;
    }
}
