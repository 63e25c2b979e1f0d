/*
 * Triggered battle effect: once started on a role, it subscribes one handler to the scene event
 * chosen by conditionType. Each time that event fires and passes the probability roll and the
 * condition filters, it spawns fresh effect instances onto the target, the caster, the caster's
 * current target and self. Configuration comes from SetData. OnStart stores the target and
 * subscribes, and OnEnd unsubscribes the same handler, so the two must stay in step. A trigger
 * counter is compared against LimitTimes and raises isDisperse once the limit is reached.
 */
using System.Collections.Generic;
using HonorCore.Ref;
using HonorCore.Mathlib;
namespace BattleSystem
{
    /// <summary>
    /// 场景事件行为
    /// </summary>
    public class SceneEventEffect : BattleEffect
    {
        /// <summary>
        /// 限制次数
        /// </summary>
        public int LimitTimes;
        /// <summary>
        /// 表示达成当前类型的表现会执行的效果集合（如修改施法者属性，由施法者触发）
        /// </summary>
        public List<ReflectionData<Effect>> workingEffects = new List<ReflectionData<Effect>>();
        /// <summary>
        /// 触发当前类型的目标触发的效果集合（如按施法者仇恨人数触发，由仇恨对象触发）
        /// </summary>
        public List<ReflectionData<Effect>> casterWorkingEffects = new List<ReflectionData<Effect>>();
        /// <summary>
        /// 根据仇恨人数添加的效果们
        /// </summary>
        public List<ReflectionData<Effect>> aggroWorkingEffects = new List<ReflectionData<Effect>>();
        /// <summary>
        /// 当前已经触发过的次数
        /// </summary>
        private int nowTimes
        {
            get { return _nowTimes; }
            // The setter is the only place the limit is checked. With LimitTimes 3, the third
            // increment sets isDisperse. With LimitTimes 0 there is no limit, and the flag is
            // never set here.
            set
            {
                _nowTimes = value;
                if (LimitTimes !=0&&_nowTimes >= LimitTimes)
                    isDisperse = true;
            }
        }
        /// <summary>
        /// 自带效果们
        /// </summary>
        public List<ReflectionData<Effect>> selfEffects = new List<ReflectionData<Effect>>();
        /// <summary>
        /// 触发条件类型
        /// </summary>
        public EActionEvent conditionType;
        /// <summary>
        /// 行为目标
        /// </summary>
        private BattleRole _target;
        /// <summary>
        /// Backing store for nowTimes; it starts at zero and only the event handlers increase it.
        /// </summary>
        private int _nowTimes = 0;

        /// <summary>
        /// 行为数据设置
        /// </summary>
        /// <param name="args"></param>
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            // args[0] must be a SceneEventEffectConfig, or the cast throws.
            SceneEventEffectConfig config = (SceneEventEffectConfig)args[0];
            conditionType = config.ConditionType;
            LimitTimes = config.effectTimes;

            // Each config entry is turned into a ReflectionData via GetObject and appended. The
            // lists are not cleared first, so new entries add to whatever the lists already hold.
            for (int i = 0; i < config.WorkingEffects.Length; i++)
            {
                workingEffects.Add(config.WorkingEffects[i].GetObject());
            }
            for (int i = 0; i < config.CasterWorkingEffects.Length; i++)
            {
                casterWorkingEffects.Add(config.CasterWorkingEffects[i].GetObject());
            }
            for (var i = 0; i < config.AggroWorkingEffects.Length; i++)
            {
                aggroWorkingEffects.Add(config.AggroWorkingEffects[i].GetObject());
            }
            for (int i = 0; i < config.SelfEffects.Length; i++)
            {
                selfEffects.Add(config.SelfEffects[i].GetObject());
            }
        }

        /// <summary>
        /// 行为开始
        /// </summary>
        /// <param name="target"></param>
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            // _target is saved before subscribing because the handlers take no role argument and
            // read the role from here.
            _target = target;
            switch (conditionType)
            {
                // BattleStart is routed to OnBattleFight, which applies effects with no filter
                // beyond the probability roll.
                case EActionEvent.BattleStart:
                    target.Scene.AddEvent(EActionEvent.BattleStart, OnBattleFight);
                    break;
                // All three death conditions share one RoleDead subscription, and OnRoleDead tells
                // them apart by camp.
                case EActionEvent.TeamMemberDead:
                case EActionEvent.EnemyTeamMemberDead:
                case EActionEvent.RoleDead:
                    target.Scene.AddEvent(EBattleRoleEvent.RoleDead, OnRoleDead);
                    break;
                case EActionEvent.CastStrategy:
                case EActionEvent.TeamCastStrategy:
                case EActionEvent.EnemyCastStrategy:
                    target.Scene.AddEvent(EBattleEvent.StrategySkillCast, OnStrategyCast);
                    break;
                case EActionEvent.BattleFight:
                    target.Scene.AddEvent(EBattleEvent.BattleFight, OnBattleFight);
                    break;
                // BeHurtByStrategy subscribes to nothing here, so no handler runs for it.
                case EActionEvent.BeHurtByStrategy:
                    break;
            }
        }

        /// <summary>
        /// 行为结束
        /// </summary>
        /// <param name="target"></param>
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            // Each branch must remove exactly the event key and handler that OnStart added for the
            // same conditionType. Otherwise the handler stays registered on the scene after the
            // effect ends.
            switch (conditionType)
            {
                case EActionEvent.BattleStart:
                    target.Scene.RemoveEvent(EActionEvent.BattleStart, OnBattleFight);
                    break;
                case EActionEvent.TeamMemberDead:
                case EActionEvent.EnemyTeamMemberDead:
                case EActionEvent.RoleDead:
                    target.Scene.RemoveEvent(EBattleRoleEvent.RoleDead, OnRoleDead);
                    break;
                case EActionEvent.CastStrategy:
                case EActionEvent.TeamCastStrategy:
                case EActionEvent.EnemyCastStrategy:
                    target.Scene.RemoveEvent(EBattleEvent.StrategySkillCast, OnStrategyCast);
                    break;
                case EActionEvent.BattleFight:
                    target.Scene.RemoveEvent(EBattleEvent.BattleFight, OnBattleFight);
                    break;
                case EActionEvent.BeHurtByStrategy:
                    break;
            }
        }

        /// <summary>
        /// 策略释放时触发
        /// </summary>
        /// <param name="args"></param>
        private void OnStrategyCast(params object[] args)
        {
            // A failed probability roll returns before the counter, so it does not use up a
            // trigger.
            if (!CheckProbability(_target)) return;
            // In the event args, index 1 is the casting camp as an int and index 2 is a Vector2d
            // position.
            int camp = (int)args[1];
            Vector2d tarPos = (Vector2d)args[2];
            switch (conditionType)
            {
                // Example with _target in camp 1: a cast with camp 1 applies under
                // TeamCastStrategy, and a cast with camp 2 applies under EnemyCastStrategy.
                // CastStrategy falls to default and applies for both.
                case EActionEvent.TeamCastStrategy:
                    if (_target.Camp != camp) return;
                    AddEffect(_target, args);
                    break;
                case EActionEvent.EnemyCastStrategy:
                    if (_target.Camp == camp) return;
                    AddEffect(_target, args);
                    break;
                default:
                    AddEffect(_target, args);
                    break;
            }
            // The count rises only after a cast that passes the probability roll and the camp
            // filter.
            nowTimes = this.nowTimes+1;
        }
        /// <summary>
        /// 战斗发起时触发
        /// </summary>
        /// <param name="args"></param>
        private void OnBattleFight(params object[] args)
        {
            if (!CheckProbability(_target)) return;
            AddEffect(_target, args);
            nowTimes = this.nowTimes+1;
        }
        /// <summary>
        /// 角色死亡时触发
        /// </summary>
        /// <param name="args"></param>
        private void OnRoleDead(params object[] args)
        {
            if (!CheckProbability(_target)) return;
            // args[0] is the role that died.
            BattleRole dead = (BattleRole)args[0];
            switch (conditionType)
            {
                case EActionEvent.TeamMemberDead:
                    // The death of the role holding this effect never triggers it, under any of
                    // the three death conditions.
                    if (_target == dead) return;
                    if (_target.Camp != dead.Camp) return;
                    AddEffect(_target, args);
                    break;
                case EActionEvent.EnemyTeamMemberDead:
                    if (_target == dead) return;
                    if (_target.Camp == dead.Camp) return;
                    AddEffect(_target, args);
                    break;
                case EActionEvent.RoleDead:
                    if (_target == dead) return;
                    AddEffect(_target, args);
                    break;
            }
            // As with strategy casts, the count rises only when the camp filter and the self
            // death check let the effects apply.
            nowTimes = nowTimes+1;
        }

        /// <summary>
        /// 添加效果
        /// </summary>
        private void AddEffect(BattleRole target, object[] args)
        {
            // Every trigger creates new Effect instances from the stored templates, so repeated
            // triggers stack separate instances instead of reusing one.
            for (int i = 0; i < workingEffects.Count; i++)
            {
                // workingEffects go on the role holding this effect, initialised with this
                // effect's Caster as source.
                Effect e = Effect.CreateEffect(workingEffects[i], this.behavior);
                e.Init(this.Caster, this.ProcessData);
                target.AddEffects(e);
            }
            for (int i = 0; i < casterWorkingEffects.Count; i++)
            {
                // casterWorkingEffects go on the Caster itself.
                Effect e = Effect.CreateEffect(casterWorkingEffects[i], this.behavior);
                e.Init(this.Caster, this.ProcessData);
                this.Caster.AddEffects(e);
            }
            // aggroWorkingEffects go on the caster's current target, only if it has one. Unlike
            // the other groups, they are initialised with that role as the source.
            BattleRole other = this.Caster.Target;
            if (other != null)
            {
                for (var i = 0; i < aggroWorkingEffects.Count; i++)
                {
                    Effect e = Effect.CreateEffect(aggroWorkingEffects[i], this.behavior);
                    //添加新效果，保持数据一致
                    e.Init(other, this.ProcessData);
                    other.AddEffects(e);
                }
            }
            for (int i = 0; i < selfEffects.Count; i++)
            {
                // selfEffects go on this.self, initialised with self as the source.
                Effect e = Effect.CreateEffect(selfEffects[i], this.behavior);
                e.Init(this.self, this.ProcessData);
                this.self.AddEffects(e);
            }

        }
    }
}
