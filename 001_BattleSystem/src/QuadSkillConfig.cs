/*
 * Creates a QuadSkill and copies the configured Length and Width onto it after the base settings.
 */
using System;
using HonorCore.Config;

namespace BattleSystem
{
/// <summary>
/// 矩形技能配置
/// </summary>
[Serializable]
public class QuadSkillConfig : EffectSkillConfig
{
    //单位为像素距离
    //技能作用长度 
    public readonly double Length;

    //技能作用宽度(实际作用范围是中心点对称分布)
    public readonly double Width;

    public override BattleSkill GetObject()
    {
        var skill = new QuadSkill();
        SetData(skill);
        return skill;
    }

    public override void SetData(BattleSkill battleSkill)
    {
        base.SetData(battleSkill);
        // Any BattleSkill other than a QuadSkill passed in here makes this cast throw
        // InvalidCastException.
        QuadSkill skill = (QuadSkill) battleSkill;
        skill.length = Length;
        skill.width = Width;
    }
}
}
