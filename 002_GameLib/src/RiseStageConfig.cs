using System;
namespace GameLib
{
    /// <summary>
    /// 宠物进阶表
    /// </summary>
    public class RiseStageConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 属性类型  攻击 1 防御 2 生命 3 暴击 4 韧性 5 闪避 6 命中
        /// </summary>
        public readonly String[][] Attribute;
        /// <summary>
        /// 需要铜钱
        /// </summary>
        public readonly int Money;
        /// <summary>
        /// 进阶解锁玩家等级，需要玩家达到指定等级才能进当前进阶
        /// </summary>
        public readonly long[] Condition;
        /// <summary>
        /// 玩家等级
        /// </summary>
        public readonly int PlayerLevel;
        /// <summary>
        /// 将领等级
        /// </summary>
        public readonly int HeroLevel;
        /// <summary>
        /// 已解锁的技能栏id
        /// </summary>
        public readonly long openLockSkillID;

        /// <summary>
        /// icon, desc and sorce carry no LangAsset attribute, so desc is stored as written in the
        /// table.
        /// </summary>
        public readonly string icon;

        //描述
        public readonly string desc;

        //评分
        public readonly int sorce;
    }
}
