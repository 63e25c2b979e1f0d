
/*
 * Each value is a distinct power of two from 1 to 262144, so permissions combine with | and are
 * tested with &. The enum has no [Flags] attribute, so ToString on a combined value prints a
 * number.
 */
namespace GameLib
{
	public enum SociatyPermissionsType
	{
		setPower = 1,
		ChangeName = 2,
		ChangeCountry = 4,
		ChangeFlagType = 8,
		ChangePosName = 16,
		SetAttackTarget = 32,
		SetSupport = 64,
		SetPos = 128,
		InvitedJoin = 256,
		ApplyJoin = 512,
		OutMember = 1024,
		Set_Recruiting = 2048,
		SociatyTec = 4096,
		SendMail = 8192,
		SociatyNotice = 16384,
		SociatyUpStage = 32768,
		SociatyFight = 65536,
		SociatyBuild = 131072,
		CancleSociaty = 262144,
	}
}
