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
            // Both sides must resolve to a role; a missing target on either side makes the whole
            // condition false rather than comparing against zero.
            BattleRole comParerObj1 = GetComparerTarget(caster, ComparerTarget1);
            if (comParerObj1 == null)
                return false;
            double ComparerObj1 = GetComparerValue(comParerObj1, ComparerProperty1, sceneEventParam);

            BattleRole comParerObj2 = GetComparerTarget(caster, ComparerTarget2);
            if (comParerObj2 == null)
                return false;

            double ComparerObj2 = GetComparerValue(comParerObj2, ComparerProperty2, sceneEventParam);
            // The two property values are combined first, then the result is compared with
            // ComparerValue. For example, Hp 300 Div MaxHp 1000 gives 0.3, which LessThan 0.5
            // makes true.
            double OperatorValue = GetOperatorValue(ComparerObj1, ComparerObj2, Operator);

            return GetComparer(OperatorValue, ComparerValue, Comparer);
        }

        private double GetOperatorValue(double OperatorValue1, double OperatorValue2, ComparerDefine.EOperator Operator)
        {
            switch (Operator)
            {
                case ComparerDefine.EOperator.Add: return OperatorValue1 + OperatorValue2;
                case ComparerDefine.EOperator.Sub: return OperatorValue1 - OperatorValue2;
                case ComparerDefine.EOperator.Mul: return OperatorValue1 * OperatorValue2;
                case ComparerDefine.EOperator.Div:
                    {
                        // Division and modulo by zero throw instead of yielding infinity or NaN,
                        // so a configured divisor that can reach zero aborts the evaluation.
                        if (OperatorValue2 != 0)
                        {
                            return OperatorValue1 / OperatorValue2;
                        }
                        else
                        {
                            throw new Exception("ComparerObj2不能为0!");
                        }
                    }
                case ComparerDefine.EOperator.Mod:
                    {
                        if (OperatorValue2 == 0)
                            throw new Exception("ComparerObj2不能为0!");

                        return OperatorValue1 % OperatorValue2;
                    }
            }
            // Operator values not listed fall back to addition, the same as the field's default.
            return OperatorValue1 + OperatorValue2;
        }

        private BattleRole GetComparerTarget(BattleRole caster, ComparerDefine.EComparerTarget comparerTarget)
        {
            switch (comparerTarget)
            {
                case ComparerDefine.EComparerTarget.Target:
                    // caster.Target may be null, and GetComparerResult then returns false.
                    return caster.Target;
                case ComparerDefine.EComparerTarget.Caster:
                    return caster;
                // Any unlisted target value is treated as the caster.
                default:
                    return caster;
            }
        }

        private bool GetComparer(double value1, double value2, ComparerDefine.EComparer Comparer)
        {
            switch (Comparer)
            {
                // Doubles are compared exactly, so Equal only holds for values that match bit for
                // bit, such as counts, camp or arms type.
                case ComparerDefine.EComparer.Equal: return value1 == value2;
                case ComparerDefine.EComparer.NoEqual: return !(value1 == value2);
                case ComparerDefine.EComparer.MoreThan: return value1 > value2;
                case ComparerDefine.EComparer.LessThan: return value1 < value2;
                case ComparerDefine.EComparer.MoreThanOrEqual: return value1 >= value2;
                case ComparerDefine.EComparer.LessThanOrEqual: return value1 <= value2;
            }
            // Unlisted comparer values fall back to Equal.
            return value1 == value2;

        }

        private double GetComparerValue(BattleRole role, ComparerDefine.EComparerProperty comparerValue, double sceneEventParam)
        {
            switch (comparerValue)
            {
                // Zero and One are constants, so a side can be neutralised. For example, Hp Mul
                // One compares raw Hp.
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
                case ComparerDefine.EComparerProperty.Camp: return role.Camp;
                case ComparerDefine.EComparerProperty.ArmsType: return (int)role.Data.armsType;
                case ComparerDefine.EComparerProperty.NumbersOfGain:
                    // Counts effects whose mark matches the combined Gain1 and Gain2 mask.
                    return role.GetEffectMarkCout(BattleUtils.CombineMask<EEffectType>(EEffectType.Gain1, EEffectType.Gain2));
                case ComparerDefine.EComparerProperty.NumbersOfDebuff:
                    // This uses a raw mask value rather than a named effect type.
                    return role.GetEffectMarkCout(128u);
                case ComparerDefine.EComparerProperty.NumbersOfMyTeam:
                    {
                        List<BattleRole> teamCopy;
                        // Camp 0 reads the attacker list; any other camp reads the defender list
                        // for the current BattleIndex.
                        if (role.Camp == 0)
                            teamCopy = role.battle.AttackerChiefs;
                        else
                            teamCopy = role.battle.DefenserChiefs[role.battle.BattleIndex];

                        int value1 = 0;

                        for (int i = 0; i < teamCopy.Count; i++)
                        {
                            // Only chiefs that are still alive are counted, so the result ranges
                            // from 0 to the team size.
                            if (teamCopy[i].CheckDeath() == false)
                                value1++;
                        }

                        return value1;
                    }
                case ComparerDefine.EComparerProperty.NumbersOfEnemyTeam:
                    {
                        List<BattleRole> teamCopy;
                        // This mirrors the own-team case. Camp 1 counts attackers; any other camp,
                        // including 0, counts the current defender group.
                        if (role.Camp == 1)
                            teamCopy = role.battle.AttackerChiefs;
                        else
                            teamCopy = role.battle.DefenserChiefs[role.battle.BattleIndex];

                        int value1 = 0;

                        for (int i = 0; i < teamCopy.Count; i++)
                        {
                            if (teamCopy[i].CheckDeath() == false)
                                value1++;
                        }

                        return value1;
                    }
                case ComparerDefine.EComparerProperty.SceneEventParam:
                    // This passes through the value supplied by the caller, which defaults to 0
                    // when none is given.
                    return sceneEventParam;
                default:
                    break;
            }
            // Unlisted properties compare as 0.
            return 0;
        }
    }
}
