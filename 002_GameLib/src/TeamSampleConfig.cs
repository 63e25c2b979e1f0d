/*
 * Read-only team settings loaded through the config system: player limits, level limit, march and
 * gathering times, cost, conditions and type.
 */
using HonorCore.Config;
using HonorCore.Net.Erl;

namespace GameLib
{
	public class TeamSampleConfig : Config
	{
		public readonly int[] PlayerLimit;
		public readonly int LvLimit;
		public readonly int MarchTime;
		public readonly int JiJieTime;
		public readonly int CostNum;
		public readonly string Conditions;
		public readonly int TeamType;
	}
}
