/*
 * Attribute kinds numbered from 0 to 28 with no gaps. end = 29 equals their count, so it can size
 * an array with one slot per attribute.
 */
namespace GameLib
{
	public enum PropType
	{
		attack = 0,
		defence = 1,
		s_attack = 2,
		s_defence = 3,
		hp = 4,
		soldier_num = 5,
		hit = 6,
		dodge = 7,
		crit = 8,
		tenacity = 9,
		CritRate = 10,
		CritRateDefence = 11,
		AttackSpeed = 12,
		moveSpeed = 13,
		attackRange = 14,
		angerSpeed = 15,
		anger = 16,
		harmAdd = 17,
		PugongReduction = 18,
		PugongRate = 19,
		SkillReduction = 20,
		SkillRate = 21,
		Vampire = 22,
		DragonPower = 23,
		DragonBody = 24,
		DragonWisdom = 25,
		DragonWill = 26,
		MDAnger = 27,
		MDRageRecoveryRate = 28,
		end = 29,
	}
}
