using pb = global::Google.ProtocolBuffers;

namespace GameLib
{
	/// <summary>
	/// Each code is one bit, so several notices combine in one int mask. Example: build complete
	/// plus research complete is 1 | 32 = 33. Bits 4096 to 524288 are unused.
	/// </summary>
	public enum PushType
	{
		PUSH_BUILD_COMPLETE = 1,
		PUSH_RES_BUILD_FULL = 2,
		PUSH_SOLDER_RECRUIT_FINISH = 4,
		PUSH_SOLDER_CURE_FINISH = 8,
		PUSH_TRADEDUCK_AWARDBOX_CANGET = 16,
		PUSH_KEJI_COMPLETE = 32,
		PUSH_PRAY_CANGET = 64,
		PUSH_FETE_CANGET = 128,
		PUSH_KNIGHTGLORY_CANGET = 256,
		PUSH_SHILDTENMIN_LEFTEFFECT = 512,
		PUSH_PLAYER_TILI_MAX = 1024,
		PUSH_PLAYER_XINDONGLI_MAX = 2048,
		PUSH_REMOTE_LORDMANSION_BEATTACKED = 1048576,
		PUSH_REMOTE_RESOURCEPOINT_BEATTACKED = 2097152,
		PUSH_REMOTE_BELONGSOCIATY_BEATTACKED = 4194304,
		PUSH_REMOTE_LORDMANSION_BESPYON = 8388608,
		PUSH_REMOTE_NEW_SOCIATY_EMAIL = 16777216,
		PUSH_REMOTE_TROOPS_COMEBACK = 33554432,
		PUSH_DARKSOL_BOSS_SUMMON = 67108864,
		/// <summary>
		/// PUSH_ALL_MAX is the sign bit (1 &lt;&lt; 31), the highest flag an int can hold.
		/// </summary>
		PUSH_ALL_MAX = -2147483648,
	}
}
