/*
 * Reflects damage when an event involving the holder of the buff fires. OnStart subscribes
 * OnCauseDamage to the holder's Hurt or BeHurt event, depending on conditionType. Each event is
 * filtered by role type and attack type. OnTriggerDamage then computes an amount, either from the
 * incoming damage or from the holder's properties. That amount goes to the holder, the other role
 * or all of the holder's enemies, with RoleDamaged raised on each victim. SetData must run first,
 * since it fills attackTypes and every other setting from a ThornsEffectConfig.
 */
using HonorCore.Mathlib;
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 反伤Buff
    /// </summary>
    public class ThornsEffect : BattleEffect
    {
        #region 属性

        /// <summary>
        /// 反射系数
        /// </summary>
        public double thornsValue;

        /// <summary>
        /// 触发条件
        /// </summary>
        public EThornsConditionType conditionType;

        /// <summary>
        /// 触发关系
        /// </summary>
        public EThornsRelationType relationType;

        /// <summary>
        /// 攻击类型阶段
        /// </summary>
        public List<EAttackType> attackTypes;

        #endregion
        
        #region 属性

        /// <summary>
        /// Reused list that receives the holder's enemies each time AllEnemy reflection fires.
        /// </summary>
        private readonly List<BattleRole> _caches = new List<BattleRole>();

        /// <summary>
        /// The role passed to OnStart; OnCauseDamage compares the event's roles against it to tell
        /// which side holds the buff.
        /// </summary>
        private BattleRole _target;

        /// <summary>
        /// 只有部分属性加成伤害
        /// </summary>
        private bool isProp = false;

        /// <summary>
        /// 加成属性
        /// </summary>
        private ERoleProperty[] ThornsProperties;

        /// <summary>
        /// 受到的加成属性
        /// </summary>
        private double[] ThornsFactors;

        #endregion

        #region 方法

        /// <summary>
        /// 开始
        /// </summary>
        /// <param name="target"></param>
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);

            _target = target;

            // Any other condition type leaves the buff with no subscription, so it never reflects.
            switch (conditionType)
            {
                case EThornsConditionType.BeAttack:
                    target.AddEvent(EActionEvent.Hurt, OnCauseDamage);
                    break;
                case EThornsConditionType.BeHurt:
                    target.AddEvent(EActionEvent.BeHurt, OnCauseDamage);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// 结束
        /// </summary>
        /// <param name="target"></param>
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);

            // Both events are removed whatever conditionType is, which covers either subscription
            // made in OnStart.
            target.RemoveEvent(EActionEvent.Hurt, OnCauseDamage);
            target.RemoveEvent(EActionEvent.BeHurt, OnCauseDamage);
        }

        /// <summary>
        /// 对方事件
        /// </summary>
        /// <param name="args"></param>
        private void OnCauseDamage(object[] args)
        {
            BattleRole role = (BattleRole)args[0];

            BattleRole self = (BattleRole)args[1];

            // These checks look at the second event argument in both condition modes, so events
            // whose second role is of either type are ignored.
            if (self.Data.battleRoleType == EBattleRoleType.Loong)
                return;

            if (self.Data.battleRoleType == EBattleRoleType.WallBowMan)
                return;

            // The argument layout is fixed by position: two roles, an int damage and an
            // EAttackType; a boxed value of another type throws InvalidCastException.
            int damage = (int)args[2];

            EAttackType atype = (EAttackType)args[3];

            // attackTypes must already be set by SetData; with a null list this call throws.
            if (!attackTypes.Contains(atype))
                return;

            // In BeAttack mode the holder is the second argument, in BeHurt mode the first; either
            // way OnTriggerDamage receives the holder as self and the other role as enemy.
            if (conditionType == EThornsConditionType.BeAttack && self == _target)
            {
                OnTriggerDamage(self, role, damage, atype);
                return;
            }

            if (conditionType == EThornsConditionType.BeHurt && role == _target)
            {
                OnTriggerDamage(role, self, damage, atype);
            }
        }

        private void OnTriggerDamage(BattleRole self, BattleRole enemy, int damage, EAttackType atype)
        {
            // Rounded up: damage 45 with thornsValue 0.3 gives 13.5 and so 14.
            int allDamage = (int)Math.Ceiling(damage * thornsValue);

            if (isProp)
            {
                if (ThornsProperties != null)
                {
                    // In property mode the incoming damage is discarded and the amount becomes the
                    // holder's property values times their factors, each term truncated: a
                    // property of 200 with factor 0.15 adds 30. ThornsFactors needs at least as
                    // many entries as ThornsProperties.
                    allDamage = 0;
                    for (int i = 0; i < ThornsProperties.Length; i++)
                    {
                        allDamage += (int)(self.Data[ThornsProperties[i]] * ThornsFactors[i]);
                    }
                }
            }
            switch (relationType)
            {
                case EThornsRelationType.Self:
                    // The Self relation hurts the holder, and the RoleDamaged event names the
                    // holder as both victim and source.
                    BattleUtils.ApplyDamage(null, self, allDamage, ID);
                    self.DispatchEvent(EBattleRoleEvent.RoleDamaged, self, allDamage, false, self, atype);
                    break;
                case EThornsRelationType.Single:
                    BattleUtils.ApplyDamage(null, enemy, allDamage, ID);
                    enemy.DispatchEvent(EBattleRoleEvent.RoleDamaged, enemy, allDamage, false, self, atype);
                    break;
                case EThornsRelationType.AllEnemy:
                    {
                        // Fills _caches with the holder's enemies that pass the status check, then
                        // damages each one by the same amount.
                        self.GetInteractiveRolesAndStatusCheck(ERoleRelationType.Enemy, _caches, null, null);
                        for (int i = 0; i < _caches.Count; i++)
                        {
                            BattleUtils.ApplyDamage(null, _caches[i], allDamage, ID);
                            _caches[i].DispatchEvent(EBattleRoleEvent.RoleDamaged, _caches[i], allDamage, false, self, atype);
                        }
                    }
                    break;
                // Any other relation type applies no damage.
                default:
                    return;
            }
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="args"></param>
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            ThornsEffectConfig data = (ThornsEffectConfig)args[0];
            thornsValue = data.ThornValue;
            isProp = data.isProp;
            conditionType = data.ConditionType;
            ThornsProperties = data.ThornsProperties;
            ThornsFactors = data.ThornsFactors;
            relationType = data.RelationType;
            attackTypes = data.AttackTypes;
        }

        #endregion
    }
}
