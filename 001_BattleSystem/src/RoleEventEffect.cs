/*
 * Listens for one kind of action event on the role it is attached to, and reacts to each event
 * that passes a probability check. OnStart subscribes OnEvent under conditionType, and OnEnd
 * removes it. On a passing event, new effect instances built from the four stored lists go to four
 * recipients: the role in the event, the Caster, the Caster's current Target and self. Configured
 * skill events then run, and the use count goes up. SetData has to run before OnStart so that
 * conditionType and the lists are filled.
 */
using System.Collections.Generic;
using HonorCore.Ref;
using HonorCore.Enent;

namespace BattleSystem
{
    /// <summary>
    /// 角色事件驱动 
    /// </summary>
    public class RoleEventEffect: BattleEffect
    {
        /// <summary>
        /// 触发事件
        /// </summary>
        public EActionEvent conditionType;

        /// <summary>
        /// 目标工作效果
        /// </summary>
        public List<ReflectionData<Effect>> workingEffects = new List<ReflectionData<Effect>>();

        /// <summary>
        /// 作用者算生效果
        /// </summary>
        public List<ReflectionData<Effect>> casterWorkingEffects = new List<ReflectionData<Effect>>();

        /// <summary>
        /// 作用者仇恨目标生效效果
        /// </summary>
        public List<ReflectionData<Effect>> aggroWorkingEffects = new List<ReflectionData<Effect>>();

        /// <summary>
        /// 自身效果
        /// </summary>
        public List<ReflectionData<Effect>> selfEffects = new List<ReflectionData<Effect>>();


        /// <summary>
        /// 限制触发次数
        /// </summary>
        public int limitTimes;


        /// <summary>
        /// 当前使用次数
        /// </summary>
        private int _nowTimes;


        /// <summary>
        /// Every write checks the limit, and a limitTimes of 0 means no limit. With limitTimes 3,
        /// the third counted trigger sets the count to 3 and sets isDisperse. Nothing here clears
        /// isDisperse again.
        /// </summary>
        private int nowTimes
        {
            get { return _nowTimes; }
            set
            {
                _nowTimes = value;
                if (_nowTimes >= limitTimes && limitTimes != 0)
                {
                    isDisperse = true;
                }
            }
        }

        /// <summary>
        /// 技能
        /// </summary>
        private IActionEvent[] skillEvents;

        /// <summary>
        /// 设置数据 (配置对象） 
        /// </summary>
        /// <param name="args"></param>
        public override void SetData(params object[] args)
        {
            base.SetData(args);
            // args[0] must be a RoleEventEffectConfig, or the cast throws. The lists below are
            // appended to, not replaced.
            RoleEventEffectConfig config = (RoleEventEffectConfig) args[0];
            // OnEnd removes the handler under whatever conditionType holds at that moment, so this
            // value must not change between OnStart and OnEnd.
            conditionType = config.ConditionType;
            limitTimes = config.effectTimes;

            for (int i = 0; i < config.WorkingEffects.Length; i++)
            {
                workingEffects.Add(config.WorkingEffects[i].GetObject());
            }

            for (int i = 0; i < config.CasterWorkingEffects.Length; i++)
            {
                casterWorkingEffects.Add(config.CasterWorkingEffects[i].GetObject());
            }

            for (int i = 0; i < config.AggroWorkingEffects.Length; i++)
            {
                aggroWorkingEffects.Add(config.AggroWorkingEffects[i].GetObject());
            }

            for (int i = 0; i < config.SelfEffects.Length; i++)
            {
                selfEffects.Add(config.SelfEffects[i].GetObject());
            }

            // When skills is null or empty, skillEvents stays null, and OnEvent checks for that.
            if (config.skills != null && config.skills.Length > 0)
            {
                skillEvents = new IActionEvent[config.skills.Length];
                for (int i = 0; i < config.skills.Length; i++)
                {
                    // Each skill is bound to behavior as it stands when SetData runs.
                    skillEvents[i] = config.skills[i].GetObject().SetBehavior(behavior);
                }
            }
        }


        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            // The handler is keyed by conditionType, and OnEnd uses the same pair to remove it.
            target.AddEvent(conditionType, OnEvent);
        }

        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            target.RemoveEvent(conditionType, OnEvent);
        }

        /// <summary>
        /// 触发条件，概率，用参检查
        /// </summary>
        private void OnEvent(object[] args)
        {
            // args[0] is the role the event concerns. It goes into the probability check and
            // receives workingEffects.
            BattleRole role = (BattleRole) args[0];

            // 概率
            if (!CheckProbability(role))
                return;
            AddEffect(role,args);

            // Skills and the count only run when the probability check passes, so a failed roll
            // does not use up one of the limited triggers.
            if (skillEvents != null)
            {
                for (int i = 0; i < skillEvents.Length; i++)
                {
                    skillEvents[i].OnEvent(self,ProcessData);
                }
            }

            // 效果次数
            nowTimes++;
        }

        /// <summary>
        /// 添加效果
        /// </summary>
        private void AddEffect(BattleRole target,object[] args)
        {
            // Each trigger builds fresh instances from the stored reflection data, so repeated
            // triggers add a separate effect every time.
            foreach (var item in workingEffects)
            {
                Effect effect = Effect.CreateEffect<Effect>(item, behavior);

                // Only these two effect types take the event's numeric value. Other effects never
                // see args.
                if (effect is ConditionActiveEffect)
                {
                    ((ConditionActiveEffect) effect).sceneEventParam = GetSceneEventParam(args, conditionType);
                }
                if (effect is ConditionDamageEffect)
                {
                    ((ConditionDamageEffect) effect).sceneEventParam = GetSceneEventParam(args, conditionType);
                }
                // These effects take Caster as their source but go onto the event role. Aggro
                // effects instead take aggroTarget, and self effects take self.
                effect.Init(Caster,ProcessData);
                target.AddEffects(effect);
            }

            for (int i = 0; i < casterWorkingEffects.Count; i++)
            {
                Effect effect = Effect.CreateEffect<Effect>(casterWorkingEffects[i], behavior);
                effect.Init(Caster,ProcessData);
                Caster.AddEffects(effect);
            }

            // Caster.Target is read at trigger time. If it is null, all aggro effects are skipped
            // for this event.
            BattleRole aggroTarget = Caster.Target;
            if (aggroTarget != null)
            {
                for (int i = 0; i < aggroWorkingEffects.Count; i++)
                {
                    Effect effect = Effect.CreateEffect<Effect>(aggroWorkingEffects[i], behavior);
                    effect.Init(aggroTarget,ProcessData);
                    aggroTarget.AddEffects(effect);
                }
            }

            for (int i = 0; i < selfEffects.Count; i++)
            {
                Effect effect = Effect.CreateEffect<Effect>(selfEffects[i], behavior);
                effect.Init(self,ProcessData);
                self.AddEffects(effect);
            }


        }

        /// <summary>
        /// For the listed hit, hurt and crit events, args[2] is unboxed as an int and widened to
        /// double. For BeHurt with args[2] = 150 the result is 150.0. Every other event type gives
        /// 0. For the listed types, args[2] must be a boxed int or the cast throws.
        /// </summary>
        private double GetSceneEventParam(object[] args, EActionEvent conditionType)
        {
            switch (conditionType)
            {
                case EActionEvent.BeHurt:
                case EActionEvent.Hurt:
                case EActionEvent.BeCrit:
                case EActionEvent.BeHit:
                case EActionEvent.AtkBeHit:
                case EActionEvent.AtkBeCrit:
                case EActionEvent.BeCritBySkill:
                case EActionEvent.BeHitBySkill:
                case EActionEvent.SkillBeHit:
                case EActionEvent.SkillBeCrit:
                    return (int) args[2];
            }
            return 0;
        }

    }
}
