/*
 * Holds a battle role's identity, placement and numeric stats. Each ERoleProperty value indexes
 * two parallel arrays: a base value, and a multiplicative buff factor that starts at 1.0. The
 * indexer returns their product, clamping a negative factor to zero, while the Get, Add and Set
 * methods read or change either half directly. ReplyRage is the one method that combines several
 * properties, refilling rage up to its maximum.
 */
using HonorCore.Mathlib;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using HonorCore.Config;
using System.Runtime.CompilerServices;
using GameLib;

namespace BattleSystem
{
    public class BattleRoleData
    {
        public long uid; // 玩家唯一ID
        public long sid; // 配置ID
        public long troopSid; // 军队ID
        public int level;
        public int stage;
        public int starOrder;
        public SoldierType armsType; // 兵种类型
        public ERaceType raceType; // 种族类型
        public EBattleRoleType battleRoleType; // 战斗角色类型
        public double realMaxHp = 0; // 血量
        /// <summary>
        /// Indexed by the int value of ERoleProperty, which assumes the enum values run from 0 to
        /// count-1 with no gaps.
        /// </summary>
        double[] nowPropertys = null; // 角色的各种属性
        /// <summary>
        /// Multiplicative buffs add and subtract deltas here rather than multiplying. Two +0.2
        /// buffs give 1.4, not 1.44.
        /// </summary>
        double[] buffFactor = null; // 角色的buff系数，0.0 ~ 1.0
        public ERolePosType posType; // 朝向类型，是朝前的还是朝后的！
        public int positionIndex; // 方阵中的位置下标
        public int phalanxIndex;
        public int collisionWeight = 1; // 碰撞权重, 影响移动时的排斥力

        public BattleRoleData()
        {
            int count = Enum.GetValues(typeof(ERoleProperty)).Length;
            nowPropertys = new double[count];
            buffFactor = new double[count];
            // Without this step every factor would be 0, and every effective stat would read as 0.
            InitBuffFactor();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitBuffFactor()
        {
            for (int i = 0; i < buffFactor.Length; i++)
                buffFactor[i] = 1.0;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double Get(ERoleProperty propertyName)
        {
            return Get((int)propertyName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double Get(int propertyIndex)
        {
            // Example: base 200 with factor 1.5 gives 300, and factor -0.3 is clamped to 0, giving
            // 0. The base is not clamped, so a negative base yields a negative stat.
            return nowPropertys[propertyIndex]
                 * Math.Max(buffFactor[propertyIndex], 0.0f);
        }

        public virtual double this[ERoleProperty propName]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Get(propName); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetBasePropert(ERoleProperty propName)
        {
            // Returns the unbuffed value and ignores buffFactor.
            return nowPropertys[(int)propName];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetBuffFactor(ERoleProperty propName)
        {
            return buffFactor[(int)propName];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddBaseProperty(ERoleProperty propName, double value)
        {
            // Because values accumulate, adding the negated delta later restores the earlier
            // value, up to floating-point rounding.
            nowPropertys[(int)propName] += value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBaseProperty(ERoleProperty propName, double value)
        {
            nowPropertys[(int)propName] = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddBuffFactor(ERoleProperty propName, double value)
        {
            buffFactor[(int)propName] += value;
        }

        /// <summary>
        /// A value of 0 means "use RageReply", so an explicit gain of exactly 0 cannot be
        /// requested. The result is capped at MaxRage; for example, 80 + 30 with a max of 100 gives
        /// 100.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplyRage(double value = 0)
        {
            // Reads the raw base values of Rage, RageReply and MaxRage, so buff factors on them
            // have no effect here. Only the upper bound is clamped, so a negative value can drive
            // rage below zero.
            nowPropertys[(int)ERoleProperty.Rage] =
                Math.Min(nowPropertys[(int)ERoleProperty.Rage] + (value == 0.0 ? nowPropertys[(int)ERoleProperty.RageReply] : value),
                         nowPropertys[(int)ERoleProperty.MaxRage]);
        }
    }
}
