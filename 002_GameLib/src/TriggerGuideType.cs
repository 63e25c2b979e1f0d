/*
 * Guide ids spaced by 100 from 5000 to 5900, then 6100. No member has the value 6000.
 */
using UnityEngine;

namespace GameLib
{
	public enum TriggerGuideType
	{
		TheBattle = 5000,
		DifficultyGuide = 5100,
		WarHallGuide = 5200,
		TreatmentGuide = 5300,
		JoinSociatyGuide = 5400,
		DragonCrest = 5500,
		NearMapGuide = 5600,
		MonsterGuide = 5700,
		DragonCrystalGuide = 5800,
		PropSpeedGuide = 5900,
		EquipGudie = 6100,
	}
}
