/*
 * A config record that describes a battle condition. GetComparerResult picks two roles (the caster
 * or the caster's Target) and reads one property from each. It combines the two values with
 * Operator and compares the result against ComparerValue using Comparer. The helpers only read the
 * config fields and the roles, and keep no state of their own. A missing target makes the
 * condition false, and a zero right-hand value with Div or Mod throws.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using UnityEngine;

namespace BattleSystem
{
    /// <summary>
    /// 比较器配置
    /// </summary>
    public class BattleComparerConfig : HonorCore.Config.Config
    {
        /// <summary>
        /// 比较器对象1
        /// </summary>
        public readonly ComparerDefine.EComparerTarget ComparerTarget1;

        /// <summary>
        /// 比较对象属性1
        /// </summary>
        public readonly ComparerDefine.EComparerProperty ComparerProperty1;

        /// <summary>
        /// 比较器对象2
        /// </summary>
        public readonly ComparerDefine.EComparerTarget ComparerTarget2;

        /// <summary>
        /// 比较对象属性2
        /// </summary>
        public readonly ComparerDefine.EComparerProperty ComparerProperty2;

        /// <summary>
        /// 比较器类型
        /// </summary>
        public readonly ComparerDefine.EComparer Comparer;

        /// <summary>
        /// 运算符类型：加减乘除
        /// </summary>
        public readonly ComparerDefine.EOperator Operator = ComparerDefine.EOperator.Add;

        /// <summary>
        /// 比较值
        /// </summary>
        public readonly Double ComparerValue;

        /// <summary>
        /// 获取比较条件的返回值
        /// </summary>
        /// <param name="caster"></param>
        /// <param name="sceneEventParam"></param>
        /// <returns></returns>
        public bool GetComparerResult(BattleRole caster, double sceneEventParam = 0)
        {
            // target1 can only be null when ComparerTarget1 is Target and the caster has no
            // Target; the condition is then false and no property is read.
            BattleRole target1 = GetComparerTarget(caster, ComparerTarget1);
            if (target1 == null)
                return false;
            // value1 is read before target2 is resolved, so a missing second target still returns
            // false after this read.
            double value1 = GetComparerValue(target1, ComparerProperty1, sceneEventParam);

            BattleRole target2 = GetComparerTarget(caster, ComparerTarget2);
            if (target2 == null)
                return false;

            double value2 = GetComparerValue(target2, ComparerProperty2, sceneEventParam);
            // Example: Hp 300 on the caster, MaxHp 1000 on the target and Div give 0.3; with
            // LessThan and a ComparerValue of 0.5 the result is true.
            double operatorValue = GetOperatorValue(value1, value2, Operator);

            return GetComparer(operatorValue, ComparerValue, Comparer);
        }

        /// <summary>
        /// An operator value that is not listed falls through the switch and is treated as Add.
        /// </summary>
        private double GetOperatorValue(double left, double right, ComparerDefine.EOperator operatorType)
        {
            switch (operatorType)
            {
                case ComparerDefine.EOperator.Add: return left + right;
                case ComparerDefine.EOperator.Sub: return left - right;
                case ComparerDefine.EOperator.Mul: return left * right;
                case ComparerDefine.EOperator.Div:
                    {
                        // Dividing a double by zero would normally give infinity or NaN. Here it
                        // throws instead, and the exception reaches whoever called
                        // GetComparerResult.
                        if (right != 0)
                        {
                            return left / right;
                        }
                        else
                        {
                            throw new Exception("ComparerObj2不能为0!");
                        }
                    }
                // Mod follows the same zero rule as Div; for example, 7 % 3 gives 1.
                case ComparerDefine.EOperator.Mod:
                    {
                        if (right == 0)
                            throw new Exception("ComparerObj2不能为0!");

                        return left % right;
                    }
            }
            return left + right;
        }

        /// <summary>
        /// Every value except Target, including Caster and any value not listed, resolves to the
        /// caster itself, so only Target can give null.
        /// </summary>
        private BattleRole GetComparerTarget(BattleRole caster, ComparerDefine.EComparerTarget comparerTarget)
        {
            switch (comparerTarget)
            {
                case ComparerDefine.EComparerTarget.Target:
                    return caster.Target;
                case ComparerDefine.EComparerTarget.Caster:
                    return caster;
                default:
                    return caster;
            }
        }

        /// <summary>
        /// A comparer that is not listed falls back to Equal; equality is exact double comparison,
        /// so 1.0/3 is not Equal to 0.333.
        /// </summary>
        private bool GetComparer(double left, double right, ComparerDefine.EComparer comparer)
        {
            switch (comparer)
            {
                case ComparerDefine.EComparer.Equal: return left == right;
                case ComparerDefine.EComparer.NoEqual: return !(left == right);
                case ComparerDefine.EComparer.MoreThan: return left > right;
                case ComparerDefine.EComparer.LessThan: return left < right;
                case ComparerDefine.EComparer.MoreThanOrEqual: return left >= right;
                case ComparerDefine.EComparer.LessThanOrEqual: return left <= right;
            }
            return left == right;

        }

        /// <summary>
        /// Zero and One let one side act as a constant; for example, Property2 set to Zero with Add
        /// leaves value1 unchanged, and Property2 set to One with Mul does the same.
        /// </summary>
        private double GetComparerValue(BattleRole role, ComparerDefine.EComparerProperty comparerProperty, double sceneEventParam)
        {
            switch (comparerProperty)
            {
                case ComparerDefine.EComparerProperty.Zero: return 0;
                case ComparerDefine.EComparerProperty.One: return 1;
                case ComparerDefine.EComparerProperty.Hp: return role.Data[ERoleProperty.Hp];
                case ComparerDefine.EComparerProperty.MaxHp: return role.Data[ERoleProperty.MaxHp];
                case ComparerDefine.EComparerProperty.RealMaxHp: return role.Data.realMaxHp;
                case ComparerDefine.EComparerProperty.MaxTroops: return role.Data[ERoleProperty.MaxTroops];
                case ComparerDefine.EComparerProperty.Rage: return role.Data[ERoleProperty.Rage];
                case ComparerDefine.EComparerProperty.RageReply: return role.Data[ERoleProperty.RageReply];
                case ComparerDefine.EComparerProperty.MoveSpeed: return role.Data[ERoleProperty.MoveSpeed];
                case ComparerDefine.EComparerProperty.Level: return role.Data[ERoleProperty.Level];
                case ComparerDefine.EComparerProperty.Hit: return role.Data[ERoleProperty.Hit];
                case ComparerDefine.EComparerProperty.Dodge: return role.Data[ERoleProperty.Dodge];
                case ComparerDefine.EComparerProperty.Crit: return role.Data[ERoleProperty.Crit];
                case ComparerDefine.EComparerProperty.Tenacity: return role.Data[ERoleProperty.Tenacity];
                case ComparerDefine.EComparerProperty.ChiefAttack: return role.Data[ERoleProperty.Attack];
                case ComparerDefine.EComparerProperty.ChiefDefense: return role.Data[ERoleProperty.Defense];
                // Camp and arms type are returned as their numeric values, so Equal against
                // ComparerValue can test for one camp or one soldier kind.
                case ComparerDefine.EComparerProperty.Camp: return role.Camp;
                case ComparerDefine.EComparerProperty.ArmsType: return (int)role.Data.armsType;
                case ComparerDefine.EComparerProperty.NumbersOfGain:
                    // Counts the effect marks that match either Gain1 or Gain2, using one combined
                    // mask.
                    return role.GetEffectMarkCout(BattleUtils.CombineMask<EEffectType>(EEffectType.Gain1, EEffectType.Gain2));
                case ComparerDefine.EComparerProperty.NumbersOfDebuff:
                    return role.GetEffectMarkCout(128u);
                case ComparerDefine.EComparerProperty.NumbersOfMyTeam:
                    {
                        List<BattleRole> team;
                        // Attacker chiefs are kept in one list, while defender chiefs are grouped
                        // per battle index; only the list for the current BattleIndex is counted.
                        if (role.Camp == BattleCamps.Attacker)
                            team = role.battle.AttackerChiefs;
                        else
                            team = role.battle.DefenserChiefs[role.battle.BattleIndex];

                        // Only chiefs whose CheckDeath returns false are counted, so dead members
                        // of the list are skipped.
                        int aliveCount = 0;

                        for (int i = 0; i < team.Count; i++)
                        {
                            if (team[i].CheckDeath() == false)
                                aliveCount++;
                        }

                        return aliveCount;
                    }
                case ComparerDefine.EComparerProperty.NumbersOfEnemyTeam:
                    {
                        List<BattleRole> team;
                        // This mirrors the own-team case. A Deffener role counts the attacker
                        // chiefs, and any other camp counts the current defender list.
                        if (role.Camp == BattleCamps.Deffener)
                            team = role.battle.AttackerChiefs;
                        else
                            team = role.battle.DefenserChiefs[role.battle.BattleIndex];

                        int aliveCount = 0;

                        for (int i = 0; i < team.Count; i++)
                        {
                            if (team[i].CheckDeath() == false)
                                aliveCount++;
                        }

                        return aliveCount;
                    }
                case ComparerDefine.EComparerProperty.SceneEventParam:
                    // The value passed into GetComparerResult is returned unchanged; it is 0 when
                    // the caller omits it.
                    return sceneEventParam;
                default:
                    break;
            }
            // Properties that are not listed yield 0.
            return 0;
        }
    }
}
