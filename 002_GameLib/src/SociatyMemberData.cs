/*
 * Holds one club member's display data, parsed from either a full member row or a shorter
 * application row sent by the server. The contribution level is derived from contribution-level
 * config rows that the constructor loads for each instance. ContributionLv walks those rows as
 * thresholds. CurContributionLvExp and CurContributionLvMaxExp measure progress within the current
 * level, and CoutributionText combines them. CoutributionText relies on ContributionLv setting
 * isMaxContirbution as a side effect. Position and level names are fetched from
 * SociatySystemModel.Inst.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Net.Erl;
using UnityEngine;

namespace GameLib
{
    public class SociatyMemberData
    {
        /// <summary>
        /// The level search reads these rows as exp thresholds in list order, so they need to be
        /// ordered by rising exp.
        /// </summary>
        private List<SociatySystemContributionLvConfig> _arrConfig;
        public string Uid;
        public long IconSid;
        public string name;
        public int Level;
        public long TeamID;
        public int Contribution;
        public bool isMaxContirbution;
        public Vector2 Coord;
        public SociatyPositionType Position = SociatyPositionType.Normal;
        public long LastLoginTime;
        public bool IsShowVIP = true;
        public bool ShowSetPositionRoot;
        /// <summary>
        /// A zero contribution returns level 1 without looking at the thresholds. Otherwise the
        /// level is one more than the index of the first threshold above Contribution, or the row
        /// count once the last row is reached. With thresholds 100, 300 and 600, a contribution of
        /// 250 gives level 2, and 700 gives level 3.
        /// </summary>
        public int ContributionLv
        {
            get
            {
                int lv = 0;
                if (this.Contribution.Equals(0) && lv.Equals(0))
                {
                    return 1;
                }
                for (int i = 0; i < this._arrConfig.Count; i++)
                {
                    if (this.Contribution < this._arrConfig[i].exp || i == this._arrConfig.Count - 1)
                    {
                        lv = i + 1;
                        break;
                    }
                }
                // The max flag is raised whenever the level equals the row count, even when
                // Contribution is below the last threshold, as 500 would be. The flag is only ever
                // set here, never cleared.
                if (lv >= this._arrConfig.Count)
                {
                    lv = this._arrConfig.Count;
                    this.isMaxContirbution = true;
                }
                return lv;
            }
        }
        /// <summary>
        /// Gives the exp earned inside the current level: with thresholds 100 and 300 and a
        /// contribution of 250 at level 2, the result is 250 - 100 = 150.
        /// </summary>
        public long CurContributionLvExp
        {
            get
            {
                int contributionLv = this.ContributionLv;
                if (contributionLv > 1)
                {
                    return (long)this.Contribution - (long)this._arrConfig[contributionLv - 2].exp;
                }
                return (long)this.Contribution;
            }
        }
        /// <summary>
        /// Gives the width of the current level: at level 2 with thresholds 100 and 300, that is
        /// 300 - 100 = 200, so the text reads "150/200".
        /// </summary>
        public long CurContributionLvMaxExp
        {
            get
            {
                int contributionLv = this.ContributionLv;
                if (contributionLv > 1)
                {
                    return (long)this._arrConfig[contributionLv - 1].exp - (long)this._arrConfig[contributionLv - 2].exp;
                }
                return (long)this._arrConfig[contributionLv - 1].exp;
            }
        }
        public string CoutributionText()
        {
            // The value goes unused, but the call refreshes isMaxContirbution before it is tested.
            int contributionLv = this.ContributionLv;
            if (!this.isMaxContirbution)
            {
                return this.CurContributionLvExp + "/" + this.CurContributionLvMaxExp;
            }
            return Lang.get("Common_ReachMaxLevel", new object[0]);
        }
        public string LocationName
        {
            get
            {
                return this.Coord.x + "," + this.Coord.y;
            }
        }
        public UserIconConfig IconConfig
        {
            get
            {
                // An IconSid of 0 means no icon, so no config lookup is made.
                if (this.IconSid == 0L)
                {
                    return null;
                }
                return ConfigManager.Instance.GetConfigFromDic<UserIconConfig>(this.IconSid, null);
            }
        }
        public SociatyMemberData()
        {
            this._arrConfig = new List<SociatySystemContributionLvConfig>();
            ConfigManager.Instance.GetConfigDic<SociatySystemContributionLvConfig>(this._arrConfig);
        }
        public void ParseData(ErlArray erlArray)
        {
            // Fields are read by position in this order: uid, name, level, coordinate, position,
            // contribution, last login, icon sid and team id.
            int index = 0;
            this.Uid = erlArray.Value[index++].GetValueString();
            this.name = erlArray.Value[index++].GetValueString();
            this.Level = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            this.Coord = MapUtils.StrToUV(erlArray.Value[index++].GetValueString());
            this.Position = (SociatyPositionType)StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            this.Contribution = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            this.LastLoginTime = StringUtils.Str2Long(erlArray.Value[index++].GetValueString());
            this.IconSid = StringUtils.Str2Long(erlArray.Value[index++].GetValueString());
            this.TeamID = StringUtils.Str2Long(erlArray.Value[index++].GetValueString());
            // The VIP flag is an optional trailing field. When it is absent, IsShowVIP keeps its
            // current value, which is true for a new object.
            if (erlArray.Value.Length > index)
            {
                this.IsShowVIP = StringUtils.Str2Bool(erlArray.Value[index++].GetValueString());
            }
        }
        /// <summary>
        /// Application rows carry fewer fields, so Position, Contribution, IconSid and TeamID keep
        /// whatever values they already had.
        /// </summary>
        public void ParseApplyData(ErlArray erlArray)
        {
            int index = 0;
            this.Uid = erlArray.Value[index++].GetValueString();
            this.name = erlArray.Value[index++].GetValueString();
            this.Level = StringUtils.Str2Int(erlArray.Value[index++].GetValueString());
            this.Coord = MapUtils.StrToUV(erlArray.Value[index++].GetValueString());
            this.LastLoginTime = StringUtils.Str2Long(erlArray.Value[index++].GetValueString());
            if (erlArray.Value.Length > index)
            {
                this.IsShowVIP = StringUtils.Str2Bool(erlArray.Value[index++].GetValueString());
            }
        }
        public string GetPositionName()
        {
            return SociatySystemModel.Inst.GetPositionName((long)this.Position.GetHashCode());
        }
        public string GetContrubutionLvName()
        {
            return SociatySystemModel.Inst.GetContributionLvName(this.ContributionLv);
        }
        public string GetLastLoginTime()
        {
            return TimeUtils.GetTimeFormat(this.LastLoginTime);
        }
        public bool onLine
        {
            get
            {
                // A last-login time of 0 marks the member as online; any non-zero value is treated
                // as offline.
                return this.LastLoginTime.Equals(0L);
            }
        }
    }
}
