/*
 * Copies a serialized effect-skill configuration onto an EffectSkill instance. SetData casts the
 * skill and calls SetConfig first. It then copies the limits, relation filters and probability,
 * folds the position list into a bit mask, and rebuilds the effect and bullet template lists.
 */
using System.Collections.Generic;
using HonorCore.Ref;
using System.Runtime.CompilerServices;
using GameLib;

namespace BattleSystem
{
    [System.Serializable]
    public abstract class EffectSkillConfig : BattleSkillConfig
    {
        public readonly uint MaxHitPhalanxCount;
        public readonly uint MaxHitCount;
        public readonly double EffectProbability;

        public readonly ERoleRelationType RelationType;
        public readonly ERolePosType[] TargetPosLimit;
        public readonly List<BattleEffectConfig> Effects;
        public readonly List<BulletConfig> Bullets;

        public readonly ERaceType[] RelationRaceType;
        public readonly SoldierType[] RelationSoldierType;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetData(BattleSkill battleSkill)
        {
            // The cast throws InvalidCastException if the skill is not an EffectSkill.
            var skill = (EffectSkill)battleSkill;
            skill.SetConfig(this);

            skill.maxHitPhalanxCount = MaxHitPhalanxCount;
            skill.maxHitCount = MaxHitCount;
            skill.relationType = RelationType;
            // The position list is folded into the single uint mask that BattleTargetFilter
            // checks.
            skill.targetPosLimit = BattleUtils.CombineMask(TargetPosLimit);
            skill.RelationRaceType = RelationRaceType;
            skill.RelationSoldierType = RelationSoldierType;
            skill.effectProbability = EffectProbability;

            // A null list leaves the skill's existing effects as they are, while a non-null one,
            // even an empty one, replaces them; Bullets follows the same rule.
            if (Effects != null)
            {
                skill.skillEffects.Clear();
                for (int i = 0; i < Effects.Count; i++)
                {
                    skill.skillEffects.Add(Effects[i].GetObject());
                }
            }
            if (Bullets != null)
            {
                skill.bullets.Clear();
                for (int i = 0; i < Bullets.Count; i++)
                {
                    skill.bullets.Add(Bullets[i].GetObject());
                }
            }
        }
    }
}
