/*
 * Converts between total experience and levels using a table of cumulative thresholds, where entry
 * i is the experience needed to reach level i + 1. Level-based methods turn a level into a table
 * index by subtracting one and clamping, so levels out of range reuse the first or last entry.
 * Experience-based methods first find the level through GetLvByExp.
 */
using HonorCore.Time;
using HonorCore.Net.Erl;
using HonorCore.Misc; 
using UnityEngine;

namespace GameLib
{
    public class ExperienceUtils
    {
        private long[] m_Experience;
       

        public ExperienceUtils(long[] exp)
        {
            m_Experience = exp;
        }

        /// <summary>
        /// Scans from the highest threshold down and returns the first level reached. With
        /// thresholds {0, 100, 300}, exp 150 gives level 2, and exp below the first entry gives 0.
        /// </summary>
        public int GetLvByExp(long exp)
        {
            for (int i = m_Experience.Length - 1; i >= 0; i--)
            {
                if (exp >= m_Experience[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }

        public long GetCurrentLvHaveExp(long exp)
        {
            int lv = GetLvByExp(exp) - 1;
            lv = Mathf.Clamp(lv, 0, m_Experience.Length - 1);
            return exp - m_Experience[lv];
        }

        public long GetCurrentLvHaveExp(long exp, int lv)
        {
            lv = lv - 1;
            lv = Mathf.Clamp(lv, 0, m_Experience.Length - 1);
            return exp - m_Experience[lv];
        }

        public long GetUpLvNeedExpByLv(int lv)
        {
            lv = lv - 1;
            lv = Mathf.Clamp(lv, 0, m_Experience.Length - 1);
            int upLv = lv + 1;
            upLv = Mathf.Clamp(upLv, 0, m_Experience.Length - 1);
            // At the last level both indexes clamp to the same entry, so the result is 0. With {0,
            // 100, 300}, level 2 needs 300 - 100 = 200.
            return m_Experience[upLv] - m_Experience[lv];
        }

        public long GetUpLvNeedExpByExp(long exp)
        {
            int lv = GetLvByExp(exp) - 1;
            lv = Mathf.Clamp(lv, 0, m_Experience.Length - 1);
            int upLv = lv + 1;
            upLv = Mathf.Clamp(upLv, 0, m_Experience.Length - 1);
            return m_Experience[upLv] - m_Experience[lv];
        }

       
        public long GetCurrentUpLvNeedExp(long exp)
        {
            // The level number is used directly as the index of the next threshold. With {0, 100,
            // 300} and exp 150 this gives 300 - 150 = 150; at the last level it clamps to the last
            // threshold, giving zero or less.
            int lv = GetLvByExp(exp);
            lv = Mathf.Clamp(lv, 0, m_Experience.Length - 1);
            return m_Experience[lv] - exp;
        }

        public long GetNeedExp(long exp, int lv)
        {
            lv = lv - 1;
            lv = Mathf.Clamp(lv, 0, m_Experience.Length - 1);
            return m_Experience[lv] - exp;
        }

        public long GetTwoLvDifference(int smallLv, int bigLv)
        {
            smallLv = smallLv - 1;
            smallLv = Mathf.Clamp(smallLv, 0, m_Experience.Length - 1);
            bigLv = bigLv - 1;
            bigLv = Mathf.Clamp(bigLv, 0, m_Experience.Length - 1);
            return m_Experience[bigLv] - m_Experience[smallLv];
        }

        public long GetExpByLv(int lv)
        {
            lv = lv - 1;
            lv = Mathf.Clamp(lv, 0, m_Experience.Length - 1);
            return m_Experience[lv];
        }

        public int GetCanUpLvNum(long currentExp, long addExp)
        {
            int currentLv = GetLvByExp(currentExp);
            int addLv = GetLvByExp(currentExp + addExp);
            return addLv - currentLv;
        }

        public string GetExpBarStr(long exp)
        {
            int lv =  GetLvByExp(exp);
            // Below the table length a next level exists, so the bar shows the experience gained
            // within the level over that level's span. Otherwise the localized text is returned,
            // using the same test as IsMaxlv.
            if(lv < m_Experience.Length)
            {
                return GetCurrentLvHaveExp(exp, lv).ToString() + "/" + GetUpLvNeedExpByLv(lv);
            }
            return Lang.get("ManJi");
        }

        public bool IsMaxlv(int lv)
        {
            return lv >= m_Experience.Length;
        }
    }
}
