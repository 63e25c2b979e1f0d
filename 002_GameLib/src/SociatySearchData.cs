/*
 * Plain data holder for one society search result. Both name fields start empty and
 * SociatyAdvanceLv starts at 1, so a result that is not yet filled starts with names that are not
 * null.
 */
#region using
using HonorCore.Net.Erl;
using UnityEngine;
using HonorCore.Enent;
#endregion

namespace GameLib
{
	public class SociatySearchData
    {
        #region Parameters 参数
        //社团名字
        public string SociatyName = "";
        //社团等级
        public int SociatyLevel;
        //社团战力
        public int SociatyPower;
        //社团ID
        public string Uid;
        //社团状态
        public long State;
        // 进阶等级
        public int SociatyAdvanceLv = 1;
        //社长名字
        public string SociatyPresidentName = "";
        #endregion
    }
}
