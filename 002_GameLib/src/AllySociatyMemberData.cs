/*
 * Holds the identifier of one member of an allied society, set once through the constructor.
 */
#region using
using HonorCore.Net.Erl;
using UnityEngine;
using HonorCore.Enent;
#endregion

namespace GameLib
{
	public class AllySociatyMemberData
    {
        #region Parameters 参数

        // 社团成员Id
        public string Uid;

        public AllySociatyMemberData(string _uid)
        {
            Uid = _uid;
        }

        #endregion
    }
}
