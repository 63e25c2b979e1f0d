/*
 * Builds a PosTypeSkill by copying the base settings through SetData and folding the Soldiers
 * array into one bit mask, or 0 when the array is null.
 */
using HonorCore;
using HonorCore.Config;
using GameLib;

namespace BattleSystem
{
/// <summary>
///  类型定向技能
/// </summary>
public class PosTypeSkillConfig : EffectSkillConfig
{
    //兵种
    public readonly SoldierType[] Soldiers;

    public override BattleSkill GetObject()
    {
        var skill = new PosTypeSkill();
        SetData(skill);
        skill.Soldiers = Soldiers != null ? BattleUtils.CombineMask<SoldierType>(Soldiers) : 0;
        return skill;
    }
}
}
