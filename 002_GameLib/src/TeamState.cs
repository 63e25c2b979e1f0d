/*
 * Values are implicit, 0 to 3 in declaration order, so reordering the members renumbers them.
 */
using UnityEngine;

namespace GameLib
{
	public enum TeamState
	{
		JiJieZhong,
		Lock,
		ZhanDouZhong,
		ChuangJianZhong,
	}
}
