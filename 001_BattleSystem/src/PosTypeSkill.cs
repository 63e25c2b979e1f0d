/*
 * Narrows the roles a skill reaches by soldier-type mask and by board-position rules, then runs
 * the inherited effect step on the rest. OnEvent fills the shared _cache list, filters it in place
 * and hands it to RunEvent.
 */
using System;
using System.Collections.Generic;
using HonorCore;
using HonorCore.Config;

namespace BattleSystem
{

/// <summary>
///  类型定向技能
/// </summary>
internal class PosTypeSkill : EffectSkill
{
    //兵种
    public uint Soldiers;

    protected override void TargetFilter(BattleRole caster, List<BattleRole> targets)
    {
        targets.RemoveAll(role =>
        {
            // A nonzero Soldiers mask removes any role whose armsType bit is absent; for example
            // mask 6 with armsType 1 gives 0, so the role is dropped.
            if (Soldiers != 0 && (Soldiers & (uint) role.Data.armsType) == 0)
            {
                return true;
            }

            // A role is kept only if at least one set bit of targetPosLimit has a test that holds
            // for it, since returning !removeFlag removes roles where none held; if none of bits
            // 1, 2, 8 or 16 is set, every remaining role is removed.
            var removeFlag = false;
            if ((targetPosLimit & 2u) != 0)
            {
                removeFlag |= role.IsFarType();
            }

            if ((targetPosLimit & 1u) != 0)
            {
                removeFlag |= role.IsNearType();
            }

            if ((targetPosLimit & 8u) != 0)
            {
                removeFlag |= System.Math.Abs(role.Data.positionIndex - caster.Data.positionIndex) % 4 == 0;
            }

            if ((targetPosLimit & 16u) != 0)
            {
                removeFlag |= role.Data.positionIndex / 4 == caster.Data.positionIndex / 4 &&
                              role.Camp != caster.Camp;
            }

            return !removeFlag;
        });
    }

    public override void OnEvent(BattleRole caster, Dictionary<string, object> processData)
    {
        caster.GetInteractiveRolesAndStatusCheck(relationType, _cache, RelationRaceType, RelationSoldierType);
        TargetFilter(caster, _cache);
        RunEvent(caster, processData);
    }

}
}
