/*
 * A shield effect limited by an amount, a hit count, or both. SetData copies the config, sets the
 * ShieldCalc bit and prebuilds one skill per configured break skill. OnStart computes sumShield
 * through BattleUtils.CalculateShield, refills RealCount and RealShield, registers the shield in
 * the target's Shields list and dispatches ShieldAdd. OnTrigger reports whether the shield still
 * holds. OnEnd unregisters the shield, dispatches ShieldRemove and then runs the prebuilt break
 * skills with ProcessData.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    /// <summary>
    /// 护盾
    /// </summary>
    public class ShieldEffect : BattleEffect
    {
        public double sumShield;

        /// <summary>
        /// 固定可吸收生命值
        /// </summary>
        public double FixShield;

        /// <summary>
        /// 根据属性加成的生命值
        /// </summary>
        public ERoleProperty[] ExtraProp;

        /// <summary>
        /// 根据属性加成的生命值系数
        /// </summary>
        public double[] ExtraPropFactor;

        /// <summary>
        /// 所有次数
        /// </summary>
        public int AllCount;

        /// <summary>
        /// 真实剩余次数
        /// </summary>
        public int RealCount;

        /// <summary>
        /// 真实护盾值
        /// </summary>
        public double RealShield;

        /// <summary>
        /// 破盾特效
        /// </summary>
        public string ShieldBreakEffect;

        private List<BattleSkillConfig> breakSkills;

        private IActionEvent[] hitEvents;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetData(params object[] args)
        {
            base.SetData(args);

            ShieldEffectConfig config = (ShieldEffectConfig)args[0];

            AllCount = config.ShieldCount;

            FixShield = config.FixedShield;
            ExtraProp = config.ExtraProp;
            ExtraPropFactor = config.ExtraPropFactor;

            // OR keeps any bits base.SetData already placed in the mask.
            EffectStatusMask |= (uint)EC2SBattleEffect.ShieldCalc;
            ShieldBreakEffect = config.ShieldBreakEffect;

            breakSkills = config.breakSkills;
            if (breakSkills != null && breakSkills.Count > 0)
            {
                hitEvents = new IActionEvent[breakSkills.Count];
                for (int i = 0; i < breakSkills.Count; i++)
                {
                    // Each skill is bound to behavior as it stands when SetData runs, so a later
                    // change to behavior does not reach these objects.
                    hitEvents[i] = breakSkills[i].GetObject().SetBehavior(behavior);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            sumShield = BattleUtils.CalculateShield(Caster, target, ExtraProp, ExtraPropFactor, FixShield);
            // Both counters are refilled on every start, so a restarted shield begins full.
            RealCount = AllCount;
            RealShield = sumShield;

            target.Shields().Add(this);
            target.DispatchEvent(EBattleRoleEvent.ShieldAdd, target, this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnTrigger(BattleRole target)
        {
            // An AllCount of 0 means no count limit, so only the remaining amount matters. A
            // sumShield of 0 means no amount limit, so only the remaining count matters. Otherwise
            // both must be positive: with AllCount 3 and sumShield 100, a RealShield of 0 returns
            // false even with hits left.
            if (AllCount == 0)
            {
                return RealShield > 0;
            }

            if (sumShield == 0)
            {
                return RealCount > 0;
            }

            if (RealShield > 0)
            {
                return RealCount > 0;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            target.Shields().RemoveAtFast(this);
            target.DispatchEvent(EBattleRoleEvent.ShieldRemove, target, this);
            // hitEvents stays null when no break skills are configured. When it is set, the break
            // skills run on every OnEnd, whatever ended the shield.
            if (hitEvents != null)
            {
                for (int i = 0; i < hitEvents.Length; i++)
                {
                    hitEvents[i].OnEvent(target, ProcessData);
                }
            }
        }
    }
}
