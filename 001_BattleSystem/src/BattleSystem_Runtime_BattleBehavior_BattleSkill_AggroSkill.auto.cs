///<summary>
///Time: 2019-01-18-14:19:27  Generate by ToolAutoVerify.AutoClassPart
///</summary>
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
	/// <summary>
	/// 仇恨技能
	/// </summary>
    public class AggroSkill : EffectSkill
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnEvent(BattleRole caster, Dictionary<string, object> processData)
		{
			// Refills _cache with the caster's interactive roles, filtered by relation, race and
			// soldier type. Only after that does it hand the same processData to RunEvent.
			caster.GetInteractiveRolesAndStatusCheck(this.relationType, _cache, this.RelationRaceType, this.RelationSoldierType);
			RunEvent(caster, processData);
		}
	}
}
