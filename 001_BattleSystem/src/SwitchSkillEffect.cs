/*
 * Swaps the target's behavior in one slot for a configured one while the buff lasts. OnStart saves
 * the behavior currently stored under BehaviorType and installs SwitchBehavior, and OnEnd writes
 * the saved one back. With overBack set, the buff also listens for the target's two skill-end
 * events and asks the target to remove this effect by ID when either fires.
 */
using HonorCore.Enent;

namespace BattleSystem
{
    /// <summary>
    /// 切换技能Buff
    /// </summary>
    public class SwitchSkillEffect : BattleEffect
    {
        #region 构造

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id"></param>
        public SwitchSkillEffect(long id) : base(id) { }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SwitchSkillEffect() { }

        #endregion

        #region 属性

        public EBehaviorType BehaviorType = EBehaviorType.SuperSkill;

        public BattleBehavior SwitchBehavior;
        
        private BattleBehavior _behavior;

        private bool OverBack;

        #endregion

        #region 方法

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="args"></param>
        public override void SetData(params object[] args)
        {
            base.SetData(args);

            SwitchSkillEffectConfig config = (SwitchSkillEffectConfig)args[0];

            SwitchBehavior = config.SwitchBehavior.GetObject();

            BehaviorType = config.BehaviorType;

            OverBack = config.overBack;
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);

            // The as-cast yields null when the slot holds no BattleBehavior, and OnEnd then writes
            // that null back.
            _behavior = target.behaviors[BehaviorType] as BattleBehavior;

            target.behaviors[BehaviorType] = SwitchBehavior;

            if (OverBack)
            {
                // OnEnd unsubscribes with the same method group, which matches only because
                // OnBehaviorEnd is a named method rather than a new lambda.
                target.AddEvent(EBattleRoleEvent.RoleSkillEnd, OnBehaviorEnd);
                target.AddEvent(EBattleRoleEvent.RoleStarSkillEnd, OnBehaviorEnd);
            }
        }

        private void OnBehaviorEnd(params object[] args)
        {
            // The event's first argument is taken as the role whose skill ended.
            BattleRole self = (BattleRole)args[0];
            self.RemoveEffect(ID);
        }

        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);

            // Relies on OnStart having run on this instance, since _behavior is only filled there.
            target.behaviors[BehaviorType] = _behavior;

            if (OverBack)
            {
                target.RemoveEvent(EBattleRoleEvent.RoleSkillEnd, OnBehaviorEnd);
                target.RemoveEvent(EBattleRoleEvent.RoleStarSkillEnd, OnBehaviorEnd);
            }
        }

        #endregion
    }
}
