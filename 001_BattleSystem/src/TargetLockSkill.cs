/*
 * Applies effects and bullets to roles handed in through AddTarget instead of roles found by a
 * search. OnEvent skips the gathering and position filtering of the inherited pipeline.
 * TargetFilter copies the stored targets into _cache, and a TargetPhalanx relation widens each one
 * to its chief and the chief's troops. RunEvent then delivers effects and bullets, and the stored
 * targets are dropped.
 */
using HonorCore.Ref;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class TargetLockSkill : EffectSkill
    {
        readonly List<BattleRole> _targets = new List<BattleRole>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddTarget(BattleRole target)
        {
            // Null targets are ignored; all others pile up until the next OnEvent.
            if (target != null)
            {
                _targets.Add(target);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void TargetFilter(BattleRole caster, List<BattleRole> targets)
        {
            targets.Clear();
            targets.AddRange(_targets);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEvent(BattleRole caster, Dictionary<string, object> processData)
        {
            TargetFilter(caster, _cache);

            switch (relationType)
            {
                case ERoleRelationType.TargetPhalanx:
                    {//BattleRole中全包含的目标为目标阵
                        BattleRole[] tempTargets = _cache.ToArray();
                        _cache.Clear();

                        // Walking backwards puts the phalanxes into _cache in reverse of the order
                        // they were added, and that order decides which roles fall under
                        // maxHitCount.
                        for (int i = tempTargets.Length - 1; i > -1; i--)
                        {
                            var target = tempTargets[i];
                            var targetPhalanx = target.Data.battleRoleType == EBattleRoleType.Chief ? target : target.chiefRole;
                            if (targetPhalanx != null)
                            {
                                _cache.Add(targetPhalanx);
                                if (targetPhalanx.Data.battleRoleType == EBattleRoleType.Chief)
                                {//个体目标需要把阵的个体目标加入
                                    _cache.AddRange(targetPhalanx.mTroops);
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            RunEvent(caster, processData);
            // Each batch of added targets is used by one event only.
            _targets.Clear();
        }
    }
}
