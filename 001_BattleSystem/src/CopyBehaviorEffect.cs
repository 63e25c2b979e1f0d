/*
 * Lets the role holding this effect copy a skill that a role casts, placing it in its own
 * super-skill slot. OnStart saves the holder's own super skill and subscribes to scene-wide skill
 * casts and to the holder's behavior starts. A non-copy cast whose type matches the configured
 * mask, when the holder passes a status check, the cooldown and a probability roll, puts a fresh
 * instance of that behavior in the slot. The instance costs no rage and is flagged as a copy. The
 * saved skill returns when the holder casts its copy or starts an uncontrollable behavior.
 */
using HonorCore.Config;
using HonorCore.Enent;

namespace BattleSystem
{
    class CopyBehaviorEffect : BattleEffect
    {
        uint skillType;
        double cd;
        double lastTime;
        BattleRole me;
        Behavior meSuperSkill;

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            var data = (CopyBehaviorEffectConfig)args[0];
            // The CopySkillId entries become one bit mask, which is ANDed with each cast's
            // skillType further down.
            skillType = BattleUtils.CombineMask<ESkillType>(data.CopySkillId);
            cd = data.CopyCd;
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            me = target;
            meSuperSkill = me.behaviors[EBehaviorType.SuperSkill];
            target.Scene.AddEvent(EActionEvent.CastSkill, OnCastSkill);
            target.AddEvent(ERoleEvent.BehaviorStart, OnBehaviorChange);
        }
        public override void OnEnd(BattleRole target)
        {
            base.OnEnd(target);
            target.Scene.RemoveEvent(EActionEvent.CastSkill, OnCastSkill);
            target.RemoveEvent(ERoleEvent.BehaviorStart, OnBehaviorChange);
        }

        private void OnBehaviorChange(object[] args)
        {
            Behavior behavior = (Behavior)args[1];
            if (behavior is UncontrollableBehavior &&
            me.behaviors[EBehaviorType.SuperSkill] != null &&
            ((BattleBehavior)me.behaviors[EBehaviorType.SuperSkill]).isCopy)
            {
                // Being put into an uncontrollable behavior drops an unused copy. Setting lastTime
                // to 0 measures the next cooldown from battle time zero.
                me.behaviors[EBehaviorType.SuperSkill] = meSuperSkill;
                lastTime = 0;
            }
        }
        private void OnCastSkill(object[] args)
        {
            BattleRole role = (BattleRole)args[0];
            BattleBehavior castBehavior = (BattleBehavior)args[1];
            // Copied casts never start a new copy. When the holder casts its own copy, the saved
            // super skill goes back into the slot.
            if (castBehavior.isCopy)
            {
                if (role.UUID == me.UUID)
                    me.behaviors[EBehaviorType.SuperSkill] = meSuperSkill;
                return;
            }
            if (me.StatusCheckMore(1052768u))
                return;
            // Example: with cd 10, lastTime 20 and battle time 25, the gap is 5, which is under
            // 10, so the cast is ignored.
            if (role.battle.Frame * BattleDefine.FRAME_DELTA - lastTime < cd)
                return;
            if ((skillType & castBehavior.skillType) == 0) return;
            if (!CheckProbability(me)) return;
            lastTime = (double)role.battle.Frame * BattleDefine.FRAME_DELTA;
            BattleBehavior roleSuperSkill = (BattleBehavior)role.behaviors[EBehaviorType.SuperSkill];
            // The new behavior is built from the cast's config id, at the first level in Lv of the
            // casting role's own super skill.
            BattleBehavior behavior = ConfigManager.Instance.GetConfigFromDic<BattleBehaviorConfig>(castBehavior.id, 
                    new LevelVaryingExtension(new int[] { ((LevelVaryingExtension)roleSuperSkill.Config.VaryingExtension).Lv[0] })).GetObject();
            behavior.rageCost = 0;
            behavior.isCopy = true;
            me.behaviors[EBehaviorType.SuperSkill] = behavior;
        }
    }
}
