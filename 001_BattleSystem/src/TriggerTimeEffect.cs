/*
 * Runs a configured set of skill events after a set number of occurrences of one action event on
 * the role. OnStart and OnEnd add and remove the counting handler. OnEvent resets its counter each
 * time it fires the skills.
 */
using HonorCore.Enent;
using UnityEngine;

namespace BattleSystem
{
    /// <summary>
    /// 释放固定技能
    /// </summary>
    public class TriggerTimeEffect : BattleEffect
    {
        private IActionEvent[] skillEvents;
        
        private int times = 0;
        /// <summary>
        /// 触发技能条件 : 
        /// </summary>
        private EActionEvent conditionType;
        /// <summary>
        /// 当前轮数
        /// </summary>
        private int nowTime = 0;

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            TriggerTimeEffectConfig  effectConfig = 
                (TriggerTimeEffectConfig)args[0];
            
            times = effectConfig.count;
            conditionType = effectConfig.ConditionType;
            if (effectConfig.skills != null && effectConfig.skills.Length != 0)
            {
                skillEvents = new IActionEvent[effectConfig.skills.Length];
                for (int i = 0; i < effectConfig.skills.Length; i++)
                    skillEvents[i] = effectConfig.skills[i].GetObject().SetBehavior(behavior);
            }
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            target.AddEvent(conditionType,OnEvent);
        }
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            target.RemoveEvent(conditionType,OnEvent);
        }

        private void OnEvent(object[] args)
        {
            // Skills fire once the counter passes times, so on every (times+1)th event: with count
            // 2, on the third, sixth and so on; with count 0, on every event.
            nowTime++;
            if (nowTime > times)
            {
                nowTime = 0;
                OnSkill(); 
                
            }
        }

        private void OnSkill()
        {
            // skillEvents stays null when the config has no skills, so events are still counted
            // but nothing runs.
            if (skillEvents != null)
                for (int i = 0; i < skillEvents.Length; i++)
                    skillEvents[i].OnEvent(self,ProcessData);
        }
        
        
    }
}
