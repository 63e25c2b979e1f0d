/*
 * Orders TeamInfo objects for the team lists: the player's own teams first, then teams the player
 * may join, then teams that are not full, and among full teams that fail the earlier tests, fewer
 * members first.
 */
using System.Collections.Generic;
using HonorCore.Enent;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class TeamInfoSort : Comparer<TeamInfo>
    {
        public override int Compare(TeamInfo x, TeamInfo y)
        {
            if (x.IsMyTeam && y.IsMyTeam)
            {
                return 0;
            }
            else if (x.IsMyTeam)
            {
                return -1;
            }
            else if (y.IsMyTeam)
            {
                return 1;
            }

            // Two joinable teams compare equal here, so the later criteria never separate them.
            if (x.IsMeetJoinCondition(false) && y.IsMeetJoinCondition(false))
            {
                return 0;
            }
            else if (x.IsMeetJoinCondition(false))
            {
                return -1;
            }
            else if (y.IsMeetJoinCondition(false))
            {
                return 1;
            }

            if(!x.IsMaxPlayer && !y.IsMaxPlayer)
            {
                return 0;
            }
            else if(!x.IsMaxPlayer)
            {
                return -1;
            }
            else if(!y.IsMaxPlayer)
            {
                return 1;
            }

            // This step is reached only when neither team is the player's, neither is joinable and
            // both are full; then 3 members sort before 5.
            if (x.CurrentTeammateNum == y.CurrentTeammateNum)
            {
                return 0;
            }
            else if (x.CurrentTeammateNum < y.CurrentTeammateNum)
            {
                return -1;
            }
            else if (x.CurrentTeammateNum > y.CurrentTeammateNum)
            {
                return 1;
            }
            return 0;
        }
    }
}
