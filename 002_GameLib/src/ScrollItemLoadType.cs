/*
 * Scroll item load granularity, Single, Line or All, numbered from zero.
 */
using System;

namespace GameLib
{
	public enum ScrollItemLoadType
	{
		Single = 0,
		Line = 1,
		All = 2,
	}
}
