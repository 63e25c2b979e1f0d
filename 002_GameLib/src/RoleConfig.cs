using System;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 形象表
    /// </summary>
    public class RoleConfig : ItemConfig
    {
        /// <summary>
        /// 技能ID 例子:[1,2,3]
        /// </summary>
        public readonly long[] skills;

        /// <summary>
        /// 职业 慎重改动，关系到商城开启 海外代码组
        /// </summary>
        public readonly int heroRace;

        /// <summary>
        /// 将领职业描述
        /// </summary>
        [HonorCore.Config.LangAsset]
        public readonly String heroPosDes;

        /// <summary>
        /// 形象资质 1刚天级 2刚地级 3刚玄级 4刚黄级 5柔天级 6柔地级 7柔玄级 8柔黄级
        /// </summary>
        public readonly int aptitude;

        /// <summary>
        /// 模型路径
        /// </summary>
        public readonly string model;

        /// <summary>
        /// 默认星级
        /// </summary>
        public readonly int originalStar;

        /// <summary>
        /// 默认阶级
        /// </summary>
        public readonly int originalStage;

        /// <summary>
        /// 最大星数
        /// </summary>
        public readonly int maxStarCount;

        /// <summary>
        /// 攻击速度
        /// </summary>
        public readonly float AttackSpeed;

        /// <summary>
        /// 移动速度
        /// </summary>
        public readonly float moveSpeed;

        /// <summary>
        /// 攻击距离
        /// </summary>
        public readonly float attackRange;

        /// <summary>
        /// 怒气增长速度
        /// </summary>
        public readonly int angerSpeed;

        /// <summary>
        /// 默认怒气值
        /// </summary>
        public readonly int originalAnger;

        /// <summary>
        /// 最大阶级
        /// </summary>
        public readonly int maxStageCount;

        /// <summary>
        /// 默认统帅
        /// </summary>
        public readonly int commanderType;

        /// <summary>
        /// 默认兵力
        /// </summary>
        public readonly int originalMaxSoldierCount;

        /// <summary>
        /// HP 默认量
        /// </summary>
        public readonly int originalHP;

        /// <summary>
        /// 默认攻击
        /// </summary>
        public readonly int originalRoleAttack;

        /// <summary>
        /// 默认防御
        /// </summary>
        public readonly int originalRoleDefence;

        /// <summary>
        /// 默认暴击
        /// </summary>
        public readonly int originalCrit;

        /// <summary>
        /// 默认韧性
        /// </summary>
        public readonly int originalTenacity;

        /// <summary>
        /// 默认命中
        /// </summary>
        public readonly int originalHit;

        /// <summary>
        /// 默认闪避
        /// </summary>
        public readonly int originalDodge;

        /// <summary>
        /// 生命成长系数
        /// </summary>
        public readonly int[] HPGrowUpValue;

        /// <summary>
        /// 携兵力成长系数
        /// </summary>
        public readonly int[] MaxSoldierCountGrowUpValue;

        /// <summary>
        /// 政略力
        /// </summary>
        public readonly int PoliticalPower;
        /// <summary>
        /// 政略力成长系数
        /// </summary>
        public readonly int PoliticalPowerGrowUp;

        /// <summary>
        /// 攻击成长系数
        /// </summary>
        public readonly int[] AttackGrowUpValue;

        /// <summary>
        /// 防御成长系数
        /// </summary>
        public readonly int[] defenceGrowUpValue;
        /// <summary>
        /// 语音 soundID
        /// </summary>
        public readonly long Voice;

        /// <summary>
        /// 出生角度
        /// </summary>
        public readonly float RotationY;

        /// <summary>
        /// 将魂
        /// </summary>
        public readonly long heroDebrisID;

        /// <summary>
        /// 大小
        /// </summary>
        public readonly float[] size_x_y_z;

        /// <summary>
        /// 是否隐藏进阶
        /// </summary>
        public readonly bool IsHideHeroStage;

        /// <summary>
        /// 大图带后缀名
        /// </summary>
        public string IconBig
        {
            get
            {
                // Icon name with the suffix "_big" added.
                return icon + "_big";
            }
        }

        /// <summary>
        /// model is a format string. Both {0} and {1} receive replace, which is "uishow" by
        /// default.
        /// </summary>
        public string GetModel(string replace = "uishow")
        {
            return string.Format(model, replace, replace);
        }
    }
}
