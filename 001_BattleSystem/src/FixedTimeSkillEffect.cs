/*
 * Runs a configured list of skill action events against the target each time this effect triggers,
 * then defers to the base trigger.
 */
using HonorCore.Config;
using HonorCore.Enent;

namespace BattleSystem
{
    public class FixedTimeSkillEffect : BattleEffect
    {
        private IActionEvent[] skillEvents;
        private bool isAcitonOnStar = false;

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var data = (FixedTimeSkillEffectConfig)args[0];
            if (data.skills != null && data.skills.Length!=0)
            {
                skillEvents = new IActionEvent[data.skills.Length];
                for (int i = 0; i < data.skills.Length; i++)
                {
                   // Each event is created once here and bound to this effect's behavior, so
                   // triggers reuse the same instances.
                   skillEvents[i]= data.skills[i].GetObject().SetBehavior(behavior);
                }
            }
            isAcitonOnStar = data.isAcitonOnStar;
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            // LastTriggerPassed is reset to 0 only when isAcitonOnStar is false.
            if (!isAcitonOnStar)
                LastTriggerPassed = 0;
        }

        public override bool OnTrigger(BattleRole target)
        {
            // skillEvents stays null when no skills are configured, so a trigger runs only the
            // base logic.
            if(skillEvents!=null)
            {
                for (int i = 0; i < skillEvents.Length; i++)
			    {
				    skillEvents[i].OnEvent(target, ProcessData);
			    }
            }
            return base.OnTrigger(target);
        }
    }
}
