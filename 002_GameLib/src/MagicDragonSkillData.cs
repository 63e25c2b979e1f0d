/*
 * Holds one skill of a dragon: its config, its experience and the level derived from that
 * experience. Setting Exp recomputes Lv from the skill's experience table through ExperienceUtils,
 * and setting Lv looks up the fight power for that level, picking the big-skill or small-skill
 * value. Unlock state and level caps depend on the owning dragon's level, and upgrade costs become
 * CostInfo lists checked against bag counts. Cooldown, magic cost and descriptions index config
 * arrays with clamped levels. Each level-based getter recomputes the level with GetLv rather than
 * reading m_lv.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HonorCore.Config;
using HonorCore;
using HonorFore.App;
using HonorCore.Net;

namespace GameLib
{
    public class MagicDragonSkillData
    {
        private MagicDragonData m_Dragon;
        private MagicDragonSkillConfig m_ConfigData;
        private long m_Exp;
        private int m_lv;
        private int m_oldLv;
        public MagicDragonSkillData(MagicDragonData dragon, MagicDragonSkillConfig config, long exp)
        {
            m_Dragon = dragon;
            m_ConfigData = config;

            // The value goes through the property, not the field, so Lv and fight are set during
            // construction.
            this.Exp = exp;
        }
        public int fight;
        public int Lv
        {
            get
            {
                return m_lv;
            }
            set
            {
                m_lv = value;
                MagicDragonFightConfig fightConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonFightConfig>((long)m_lv);
                if (fightConfig != null)
                {
                    // fight keeps its previous value when no fight config exists for the level.
                    fight = (m_ConfigData.isBigSkill == 1) ? fightConfig.bigSkillFight : fightConfig.smallSkillFight;
                }
                m_oldLv = m_lv;
            }
        }
        public long Exp
        {
            get
            {
                return m_Exp;
            }
            set
            {
                m_Exp = value;
                this.Lv = this.GetLv();
            }
        }

        public MagicDragonSkillConfig ConfigData
        {
            get
            {
                return m_ConfigData;
            }
        }

        public MagicDragonData Dragon
        {
            get
            {
                return m_Dragon;
            }
        }

        /// <summary>
        /// 求技能的索引值，用在索引配置表里的技能列表
        /// </summary>
        /// <returns></returns>
        public int Index
        {
            get
            {
                // Returns the 1-based position of this skill in the dragon's skill list, or 0 when
                // it is absent; for example, the second entry gives 2.
                for (int i = 0; i < m_Dragon.mBaseConfig.skills.Length; i++)
                {
                    if (m_Dragon.mBaseConfig.skills[i] == m_ConfigData.id)
                    {
                        return i + 1;
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// 根据经验获取等级
        /// </summary>
        /// <returns></returns>
        public int GetLv()
        {
            // A new ExperienceUtils is built on each call from the table for SkillExpSid.
            long[] exps = MagicDragonSkillModel.Instance.GetSkillExpBySid(m_ConfigData.SkillExpSid);

            ExperienceUtils eu = new ExperienceUtils(exps);
            return eu.GetLvByExp(m_Exp);
        }

        public bool IsUnlock
        {
            get
            {
                return m_Dragon.lv >= m_ConfigData.UnlockLv;
            }
        }

        public int GetCurrentMaxLv()
        {
            for (int i = 0; i < m_ConfigData.MaxLvLimit.Length; i++)
            {
                // Each MaxLvLimit row reads as [cap, from, to). The first row whose range holds
                // the dragon level gives the cap; for example, row [10, 20, 40] caps the skill at
                // 10 for dragon levels 20 to 39. With no match, the cap falls back to MaxLv.
                if (m_Dragon.lv >= m_ConfigData.MaxLvLimit[i][1] && m_Dragon.lv < m_ConfigData.MaxLvLimit[i][2])
                {
                    return m_ConfigData.MaxLvLimit[i][0];
                }
            }

            return m_ConfigData.MaxLv;
        }

        public List<CostInfo> GetUpgradeCost()
        {
            // The cost of leveling up from level n sits at index n-1, clamped to the array; level
            // 3 uses UpLvCost[2], and level 0 also uses entry 0. Each entry splits on '|' into
            // "sid,count" pieces.
            int lv = GetLv() - 1;

            lv = Mathf.Clamp(lv, 0, m_ConfigData.UpLvCost.Length - 1);

            return CostInfo.GetCostInfoList(m_ConfigData.UpLvCost[lv].Split('|'));
        }

        public bool CostIsEnough(bool isTips)
        {
            List<CostInfo> costList = this.GetUpgradeCost();
            // An empty cost list counts as enough.
            if (costList == null || costList.Count < 1)
            {
                return true;
            }

            for (int i = 0; i < costList.Count; i++)
            {
                // The check stops at the first short item. With isTips set, that item's
                // drop-source info is shown.
                if (costList[i].ItemInfo.count < costList[i].NeedCount)
                {
                    if (isTips)
                    {
                        DropSourceModel.Instance.ShowDropSourceInfo(costList[i].ItemInfo);
                    }
                    return false;
                }
            }

            return true;
        }

        public bool IsUp
        {
            get
            {
                int lv = GetLv();
                // An upgrade is possible only when the skill is unlocked, below both the
                // dragon-based cap and MaxLv, and every cost is covered.
                if (this.IsUnlock && lv < GetCurrentMaxLv() && lv < m_ConfigData.MaxLv && CostIsEnough(false))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsMaxLv
        {
            get
            {
                return GetLv() >= m_ConfigData.MaxLv;
            }
        }

        /// <summary>
        /// 受到召唤兽等级限制的值
        /// </summary>
        public int IsLimitToDragon
        {
            get
            {
                int lv = GetLv();

                int[] limit = null;
                for (int i = 0; i < m_ConfigData.MaxLvLimit.Length; i++)
                {
                    // Unlike GetCurrentMaxLv, this loop keeps the last matching row. It returns
                    // that row's upper dragon level when the skill level has reached the row's
                    // cap, and 0 otherwise; for example, row [10, 20, 40] with skill level 10
                    // returns 40.
                    if (m_Dragon.lv >= m_ConfigData.MaxLvLimit[i][1] && m_Dragon.lv < m_ConfigData.MaxLvLimit[i][2])
                    {
                        limit = m_ConfigData.MaxLvLimit[i];
                    }
                }

                if (limit != null && lv >= limit[0])
                {
                    return limit[2];
                }
                return 0;
            }
        }
        /// <summary>
        /// 冷却时长
        /// </summary>
        public int CooldownTime
        {
            get
            {
                int lv = GetLv();
                // CooldownTime and MagicCost index their arrays by the level directly, clamped to
                // the array, while Describe uses the level minus one.
                lv = Mathf.Clamp(lv, 0, ConfigData.CooldownTime.Length - 1);

                return ConfigData.CooldownTime[lv];
            }
        }

        /// <summary>
        /// 魔法消耗
        /// </summary>
        public int MagicCost
        {
            get
            {
                int lv = GetLv();
                lv = Mathf.Clamp(lv, 0, ConfigData.MagicCost.Length - 1);

                return ConfigData.MagicCost[lv];
            }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Describe
        {
            get
            {
                int lv = GetLv();
                // For example, level 1 reads parameter row 0, and level 0 is clamped to row 0 as
                // well.
                lv -= 1;
                lv = Mathf.Clamp(lv, 0, ConfigData.SkillParameter.Length - 1);

                return GameUtils.GetDescWithParameterArray(ConfigData.Descri, lv, ConfigData.SkillParameter);
            }
        }

        /// <summary>
        /// 等级提升属性
        /// </summary>
        public string UpDescribe
        {
            get
            {
                int lv = GetLv();
          
                lv = Mathf.Clamp(lv, 0, ConfigData.SkillParameter.Length - 1);

                // The previous row is lv-1, floored at 0. At lv 0 both rows are the same, so
                // nothing is listed.
                string[] pre = ConfigData.SkillParameter[Mathf.Max(lv - 1, 0)];
                string[] next = ConfigData.SkillParameter[lv];
               
                string str = "";
                for (int i = 0; i < ConfigData.ParseUpLvEffect.Length; i++)
                {
                    // Only increasing parameters are listed, joined with commas; for example, "5"
                    // becoming "8" adds the i-th ParseUpLvEffect format filled with "8". Each row
                    // needs at least ParseUpLvEffect.Length entries.
                    if (StringUtils.Str2Float(pre[i]) < StringUtils.Str2Float(next[i]))
                    {
                        if (str != "")
                        {
                            str += ",";
                        }

                        str += string.Format(ConfigData.ParseUpLvEffect[i], next[i]);
                    }
                  
                }

                return str;
            }
        }

        public ExperienceUtils GetExperienceUtils()
        {
            // Built from the same table that GetLv reads.
            return new ExperienceUtils(MagicDragonSkillModel.Instance.GetSkillExpBySid(m_ConfigData.SkillExpSid));
        }
    }
}
