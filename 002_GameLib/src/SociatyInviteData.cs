/*
 * Plain data holder for one society invitation. SociatyName starts empty and SociatyAdvanceLv
 * starts at 1, so an entry that is not yet filled still has a name string and a level.
 */
#region using
using HonorCore.Net.Erl;
using UnityEngine;
using HonorCore.Enent;
#endregion

namespace GameLib
{
	public class SociatyInviteData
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
        // 进阶等级
        public int SociatyAdvanceLv = 1;
        //邀请时间
        public long Time;
        #endregion
    }
}
