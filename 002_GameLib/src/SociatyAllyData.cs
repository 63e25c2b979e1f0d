/*
 * Plain data holder for one allied society's summary fields. Uid starts as "0" and Icon as a new
 * IconInfo(0), so neither is null before the other fields are filled in.
 */
#region using
using HonorCore.Net.Erl;
using UnityEngine;
using HonorCore.Enent;
#endregion

namespace GameLib
{
	public class SociatyAllyData
    {
        #region Parameters 参数

        // 社团Id
        public string Uid = "0";
        // 社团名称
        public string Name;
        // 社团进阶等级
        public int advanceLv;
        // 社团等级
        public int level;
        // 社团图标
        public IconInfo Icon = new IconInfo(0);
        // 社团排名
        public int Rank;
        // 社长名称
        public string PresidentName;
        // 社团成员数量
        public int memberCount;
        // 社团成员上限数量
        public int memberMaxCount;
        // 控制领地数
        public int CityNumber;
        // 社团战力总数
        public int PowerNum;

        #endregion
    }
}
