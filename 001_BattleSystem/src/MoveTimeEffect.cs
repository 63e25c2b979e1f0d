/*
 * Fires a configured list of action events once the target has kept moving longer than a set
 * number of frames. OnStart and OnEnd hook and unhook the target's move-start and move-end events.
 * The two handlers share startTime as a per-move timer and isIn as a latch, so the events fire at
 * most once per movement.
 */
using HonorCore.Ref;
namespace BattleSystem
{
    public class MoveTimeEffect : BattleEffect
    {
        private double startTime = -1;
        private int moveTime;
        private IActionEvent[] skillEvents;
        private bool isIn = false;
        public override void SetData(params object[] args)
        {
            MoveTimeEffectConfig data = args[0] as MoveTimeEffectConfig;
            base.SetData(args);
            // Converts the configured time into a frame count compared against battle frames; for
            // example, times 2 with a BattleDefine.Frame of 30 gives 60.
            moveTime = (int)(data.times * BattleDefine.Frame);
            if (data.skills == null || data.skills.Length == 0)
            {
                return;
            }

            skillEvents = new IActionEvent[data.skills.Length];
            for (int i = 0; i < data.skills.Length; i++)
            {
                skillEvents[i] = data.skills[i].GetObject().SetBehavior(behavior) as IActionEvent;
            }
        }

        private void _OnStartMove(params object[] args)
        {
            // The first call of a movement only records the start frame, so firing needs a later
            // OnStartMove call; with moveTime 60 and a start at frame 100, the first call at frame
            // 161 or later fires.
            if (startTime == -1)
            {
                startTime = self.battle.Frame;
                return;
            }

            if ((self.battle.Frame - startTime) <= moveTime)
            {
                return;
            }

            if (isIn)
            {
                return;
            }

            OnSkill();
            isIn = true;
        }

        private void _OnEndMove(params object[] args)
        {
            // Clearing both values lets the next movement time itself from scratch and fire again.
            startTime = -1;
            isIn = false;
        }

        private void OnSkill()
        {
            if (skillEvents == null)
            {
                return;
            }

            for (int i = 0; i < skillEvents.Length; i++)
            {
                skillEvents[i].OnEvent(self, ProcessData);
            }
        }
        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            target.AddEvent(ERoleEvent.OnStartMove, _OnStartMove);
            target.AddEvent(ERoleEvent.OnEndMove, _OnEndMove);
        }
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            target.RemoveEvent(ERoleEvent.OnStartMove, _OnStartMove);
            target.RemoveEvent(ERoleEvent.OnEndMove, _OnEndMove);
        }
    }
}
