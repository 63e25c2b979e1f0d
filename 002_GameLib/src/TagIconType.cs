/*
 * Tag icon kinds numbered 0 to 46 with no gaps. Several names also appear in NewTagIconType with
 * different numbers, for example UpLevel is 38 here and 4 there, so casting between the two enums
 * pairs unrelated members.
 */
namespace GameLib
{
	public enum TagIconType
	{
		Hero = 0,
		Sense = 1,
		Defensive = 2,
		Garrison = 3,
		Information = 4,
		Member = 5,
		City = 6,
		ApplyFor = 7,
		Invite = 8,
		SociatyRank = 9,
		StageRise = 10,
		StarRise = 11,
		SociatyMail = 12,
		SystemMail = 13,
		ReportMail = 14,
		LordInfo = 15,
		LordAbility = 16,
		Gain = 17,
		War = 18,
		Resource = 19,
		All = 20,
		Other = 21,
		MainTask = 22,
		DailyTask = 23,
		ActivityTask = 24,
		Quisling = 25,
		Offical = 26,
		Manor = 27,
		Basic = 28,
		Cateran = 29,
		PlayerCity = 30,
		ResourcePoint = 31,
		Equipment = 32,
		Item = 33,
		HeroStage = 34,
		HelpDefence = 35,
		Grain = 36,
		MagicDragonChat = 37,
		UpLevel = 38,
		UpStage = 39,
		UpStar = 40,
		Skill = 41,
		Equip = 42,
		Soldier = 43,
		Biography = 44,
		Debris = 45,
		Material = 46,
	}
}
