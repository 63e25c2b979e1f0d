/*
 * Builds and fills BombSkill objects for a bullet bomb skill. GetObject creates a fresh BombSkill
 * and passes it to SetData. SetData can also refill an existing BombSkill. It copies the base
 * BulletSkillConfig data first, then the effect list, the hit limit, the range, the target flag,
 * the relation and position limits, and the sort settings.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("子弹爆炸技能","BulletBombSkill")]
    public class BombSkillConfig : BulletSkillConfig
    {
        public readonly BattleEffectConfig[] Effects;
        public readonly uint MaxHitCount;
        public readonly double AttackRange;
        public readonly bool IsTarGet;
        public readonly ERoleRelationType RelationType;
        public readonly ERolePosType[] TargetPosLimit;
        public readonly ESortStyleType SortStyle;
        public readonly ESortOrderType SortOrder;
        public readonly ERoleProperty Property;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override BattleSkill GetObject()
        {
            BombSkill instance = new BombSkill();
            SetData(instance);
            return instance; 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetData(BattleSkill battleSkill)
        {
            base.SetData(battleSkill);
            // This cast throws InvalidCastException if SetData is given any BattleSkill that is
            // not a BombSkill.
            BombSkill destSkill = (BombSkill) battleSkill;
            // Clearing first keeps a reused skill from piling up effects from earlier SetData
            // calls. Each Effects entry then adds one newly built effect object, in array order.
            destSkill.skillEffects.Clear();
            for (int i = 0; i < Effects.Length; i++)
            {
                destSkill.skillEffects.Add(Effects[i].GetObject());
            }
            destSkill.maxHitCount = MaxHitCount;
            destSkill.AttackRange = AttackRange;
            destSkill.IsTarGet = IsTarGet;
            destSkill.relationType = RelationType;
            // The array of position limits is reduced to a single stored value by
            // BattleUtils.CombineMask.
            destSkill.targetPosLimit = BattleUtils.CombineMask(TargetPosLimit);
            destSkill.sortStyle = SortStyle;
            destSkill.sortOrder = SortOrder;
            destSkill.sortProperty = Property;
        }
    }
}
