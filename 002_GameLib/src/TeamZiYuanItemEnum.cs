/*
 * Two item kinds: ZiYuan is zero and ZhanLiPing is one.
 */
namespace GameLib
{
	public enum TeamZiYuanItemEnum
	{
		ZiYuan = 0,
		ZhanLiPing = 1,
	}
}
