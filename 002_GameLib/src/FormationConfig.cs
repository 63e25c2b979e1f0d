/*
 * Config row for formation slot unlocking. Its FormationLv rows are [kind, threshold] pairs
 * checked against the player's level or VIP level. IsFormationUnlock tests the current player, and
 * GetLimitType unpacks the thresholds into out parameters.
 */
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 阵型系统 model配置
    ///   FormationLv：附加位置开启条件
    ///   PositionLv：附加位置开启消耗
    ///   VIPLv：快速转换消耗，（0：天数 1：vip等级）
    /// </summary>
    public class FormationConfig : Config
    {
        /// <summary>
        /// 位置开启条件是否满足
        /// </summary>
        /// <returns></returns>
        public bool IsFormationUnlock()
        {
            // Both branches apply the same rule. Kind 0 compares PlayerModel.Inst.Lv and kind 1
            // compares VipLv, and the first row whose threshold is met returns true. Rows of any
            // other kind are skipped, and an empty array falls through to false. Example:
            // [[0,30],[1,5]] with level 20 and VIP 6 fails the first row, passes the second, and
            // returns true.
            if (FormationLv.Length>1)
            {
                for (int i = 0; i < FormationLv.Length; i++)
                {
                    if (FormationLv[i][0] == 0)
                    {
                        if (PlayerModel.Inst.Lv >= FormationLv[i][1])
                            return true;
                    }
                    else if (FormationLv[i][0] == 1)
                    {
                        if (PlayerModel.Inst.VipLv >= FormationLv[i][1])
                            return true;
                    }
                }
            }
            else if(FormationLv.Length==1)
            {
                if (FormationLv[0][0] == 0)
                {
                    if (PlayerModel.Inst.Lv >= FormationLv[0][1])
                        return true;
                }
                else if (FormationLv[0][0] == 1)
                {
                    if (PlayerModel.Inst.VipLv >= FormationLv[0][1])
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false only when there are two or more rows. In that case lv0 and lv1 take the
        /// thresholds of the first two rows whatever their kinds, and type is 0.
        /// </summary>
        public bool GetLimitType(out int lv0,out int lv1, out int type)
        {
            if(FormationLv.Length>1)
            {
                lv0 = FormationLv[0][1];
                lv1 = FormationLv[1][1];
                type = 0;
                return false;
            }
            else if (FormationLv.Length == 1)
            {
                // A single row fills lv0 for kind 0 (type 0) and lv1 for any other kind (type 1),
                // leaving the other value 0. For example, [[1,4]] gives lv0 0, lv1 4 and type 1.
                if (FormationLv[0][0] == 0)
                {
                    lv0 = FormationLv[0][1];
                    lv1 = 0;
                    type = 0;
                }
                else
                {
                    lv0 = 0;
                    lv1 = FormationLv[0][1];
                    type = 1;
                }
                return true;
            }
            else
            {
                // With no rows every out value is 0 and the result is still true.
                lv0 = 0;
                lv1 = 0;
                type = 0;
                return true;
            }
        }

        public readonly int[][] FormationLv;
        public readonly int[] PositionLv;
        public readonly int[] VIPLv;
    }
}
