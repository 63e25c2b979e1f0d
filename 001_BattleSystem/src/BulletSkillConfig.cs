/*
 * Builds a BulletSkill from this config. GetObject creates a new skill and fills it through
 * SetData, which sets the config and rebuilds the skill's bullet list with one object per
 * configured bullet.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class BulletSkillConfig : BattleSystem.BattleSkillConfig
{
    public readonly List<BattleSystem.BulletConfig> Bullets ;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override BattleSystem.BattleSkill GetObject()
    {
        var bulletSkill = new BattleSystem.BulletSkill() ;
        SetData(bulletSkill);
        return bulletSkill ;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SetData(BattleSystem.BattleSkill battleSkill )
    {
        var bulletSkill = (BattleSystem.BulletSkill)battleSkill;
        bulletSkill.SetConfig(this);
        // Clearing first stops a reused skill from collecting bullets across calls.
        bulletSkill.bullets.Clear();
        for (var i = 0; i < Bullets.Count; i++)
        {
            bulletSkill.bullets.Add( Bullets[i].GetObject());
        }
    }
}
