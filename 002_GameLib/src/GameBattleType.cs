/*
 * Numbers the battle kinds from 1 to 35 with no gaps, with Null at 0.
 */
namespace GameLib
{
	/// <summary>
	/// Battle kinds of fight mails and reports; the server sends the number first in a mail's theme.
	/// </summary>
	public enum GameBattleType
	{
		/// <summary>
		/// 0 is also what an unset field of this type holds.
		/// </summary>
		Null = 0,
		AttackWildMonster = 1,
		AttackResourceMonster = 2,
		AttackPlayer = 3,
		/// <summary>
		/// The two sides of a fight have separate values, for example AttackPlayer is 3 and
		/// PlayerDefense is 4.
		/// </summary>
		PlayerDefense = 4,
		AttackResourcePlayer = 5,
		ResourcePlayerDefense = 6,
		AllyDefense = 7,
		AttackCityMonster = 8,
		AttackCityPlayer = 9,
		CityPlayerDefense = 10,
		NpcAttackCityPlayer = 11,
		AttackPlayerAlly = 12,
		CityPlayerPointDefense = 13,
		AttackBuildingPlayer = 14,
		BuildingPlayerDefence = 15,
		AttackBuildingValue = 16,
		Tower = 17,
		AttackPublicResource = 18,
		AttackPublicResourceMonster = 19,
		DefencePublicResource = 20,
		DefensScoutFriend = 21,
		TeamCrystalReport = 22,
		AttackDarkSoulArmy = 23,
		MagicDragonHoleArmy = 24,
		AttackNanman = 25,
		AttackCityWall = 26,
		AtkCityAwardReport = 27,
		TransportSolderSend = 28,
		TransportSolderRecieve = 29,
		Investigation = 30,
		InvestigatieResourceInfo = 31,
		Collection = 32,
		LookFor = 33,
		GuildTeamCopyBattle = 34,
		BorderMapBattle = 35,
	}
}
