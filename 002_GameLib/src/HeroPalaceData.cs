/*
 * Models hero palace state built from config tables. Each HeroPalaceData pairs a palace config
 * with its level and an array of hero uids, one per slot, and HeroPalaceGroupData bundles several
 * palaces under a named group. A palace's score comes from the heroes in its slots, is raised by
 * the level's percentage bonus, and then falls into a score tier that selects an attribute config.
 * AddFight turns those attributes into a combat-power figure. The tier must be refreshed by
 * TotalSorce before it is read, and GetAddBaseAttribute does this itself.
 */
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public class HeroPalaceData
    {
        public int Level;
        private int sorce;
        /// <summary>
        /// True once Level equals the number of upgrade cost entries, which leaves no entry for
        /// GetCostConfig to read at that level.
        /// </summary>
        public bool isMaxLevel
        {
            get
            {
                return Level == mBaseConfig.upgradeCostIDs.Length;
            }
        }
        public HeroPalaceConfig mBaseConfig;
        //当前功勋对应的属性
        private HeroPalaceAttributeConfig mAttributeConfig;
        /// <summary>
        /// mlist replaces the default five-element array, so the slot count is whatever length the
        /// caller passes.
        /// </summary>
        public HeroPalaceData(long palaceID, int lv, long[] mlist)
        {
            mBaseConfig = ConfigManager.Instance.GetConfigFromDic<HeroPalaceConfig>(palaceID);
            Level = lv;
            mRoleArr = mlist;
        }
        /// <summary>
        /// Counts slots not holding -1, the empty marker here. A slot holding 0 still counts as
        /// filled, unlike in TotalSorce and AddFight, which only read uids above zero.
        /// </summary>
        public int mPosNum
        {
            get
            {
                int posNum = 0;
                for (int i = 0; i < mRoleArr.Length; i++)
                {
                    if (mRoleArr[i] != -1)
                    {
                        posNum++;
                    }
                }
                return posNum;
            }
        }
        public long[] mRoleArr = new long[5];

        /// <summary>
        /// Returns the percentage bonus for a level by reading cost entry level-1, so level 1 uses
        /// the first entry. Level 0 has no entry and yields 0. Level must not exceed
        /// upgradeCostIDs.Length.
        /// </summary>
        public int AddSorce(int level)
        {
            int curLevel = level;
            if (level == 0)
            {
                return 0;
            }
            HeroPalaceUpLevelCostConfig heroPalaceUpLevelCostConfig = ConfigManager.Instance.GetConfigFromDic<HeroPalaceUpLevelCostConfig>(mBaseConfig.upgradeCostIDs[curLevel - 1]);
            return heroPalaceUpLevelCostConfig.addSorce;
        }

        /// <summary>
        /// Unlike AddSorce, level is a zero-based index here, so passing the current Level returns
        /// the next upgrade's cost. The index is only in range while isMaxLevel is false.
        /// </summary>
        public HeroPalaceUpLevelCostConfig GetCostConfig(int level)
        {
            return ConfigManager.Instance.GetConfigFromDic<HeroPalaceUpLevelCostConfig>(mBaseConfig.upgradeCostIDs[ level]);
        }

        /// <summary>
        /// Recomputes and caches the palace score and, as a side effect, picks the attribute tier
        /// stored in mAttributeConfig.
        /// </summary>
        public int TotalSorce()
        {
            sorce = 0;
            for (int i = 0; i < mRoleArr.Length; i++)
            {
                if (mRoleArr[i] > 0)
                {
                    RoleData roleData = BagManager.Inst.GetRoleDataByUid(mRoleArr[i] + "");
                    sorce += roleData.Sorce;
                }
            }
            // Held in a float so that addValue / 100 is not integer division. For example, heroes
            // scoring 300 and 200 with a bonus of 10 give 500 * 1.1 = 550.
            float addValue = AddSorce(Level);
            sorce = Mathf.RoundToInt(sorce * (1 + addValue / 100));
            // Each sorce row is an inclusive [min, max] range paired by index with an attribute
            // id. If several ranges match, the last one wins; if none match, no tier applies.
            mAttributeConfig = null;
            for (int j = 0; j < mBaseConfig.sorce.Length; j++)
            {
                int[] a = mBaseConfig.sorce[j];
                if (sorce >= a[0] && sorce <= a[1])
                {
                    long attrID = mBaseConfig.attribute[j];
                    //读表要
                    mAttributeConfig = ConfigManager.Instance.GetConfigFromDic<HeroPalaceAttributeConfig>(attrID);
                }
            }
            return sorce;
        }

        public string[][] GetAddBaseAttribute()
        {
            // TotalSorce is called only for its side effect of refreshing mAttributeConfig. A null
            // result means the score fell in no tier.
            int s = TotalSorce();
            if (mAttributeConfig != null)
            {
                return mAttributeConfig.attribute;
            }
            return null;
        }

        /// <summary>
        /// Reads each attribute row as [PropType name, value], and a[0] must parse as a PropType
        /// name or Enum.Parse throws. Only whether a[1] contains '%' matters. If it does, each
        /// hero's own stat is scaled by the level bonus; otherwise the bonus itself is used. Each
        /// filled slot then adds round(value^1.8 * 0.002). For example, a stat of 1000 at bonus 10
        /// gives 100, and 100^1.8 ≈ 3981, times 0.002 ≈ 7.96, rounded to 8.
        /// </summary>
        public int AddFight()
        {
            float rate = AddSorce(Level);
            string[][] arr = GetAddBaseAttribute();
            int fight = 0;
            if (arr != null)
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    var a = arr[i];
                    var b = a[1].Split('%');
                    PropType type = (PropType)Enum.Parse(typeof(PropType), a[0]);
                    for (int k = 0; k < mRoleArr.Length; k++)
                    {
                        if (mRoleArr[k] > 0)
                        {
                            RoleData roleData = BagManager.Inst.GetRoleDataByUid(mRoleArr[k] + "");
                            double value = 0;
                            if (b.Length > 1)
                            {
                                value = roleData.GetPropByType(type) * (rate/100);
                            }
                            else
                            {
                                value = rate;
                            }
                            double tempVlaue = Math.Pow(value, 1.8);
                            double fightValue = tempVlaue * 0.002f;
                            fight += Mathf.RoundToInt((float)fightValue);
                        }
                    }
                }
            }
            return fight;
        }
    }


    public class HeroPalacePosLvInfo
    {
        public long id;
        public int Level;
        public long[] mRoleArr;
    }

    public class HeroPalaceGroupData
    {
        public string m_Name;
        /// <summary>
        /// Falls back to the localized config name when the stored name is empty or only
        /// whitespace.
        /// </summary>
        public string mName
        {
            get
            {
                if (string.IsNullOrEmpty(m_Name.Trim()))
                {
                    return Lang.get(baseConfig.name);
                }
                else
                {
                    return m_Name;
                }
            }
            set
            {
                m_Name = value;
            }
        }
        public bool isOpen;
        public List<HeroPalaceData> mHeroPalaceDatas = new List<HeroPalaceData>();
        public HeroPalaceGroupConfig baseConfig;
        public int mState;
        /// <summary>
        /// The passed list is stored by reference and replaces the default empty list.
        /// </summary>
        public HeroPalaceGroupData(string name, bool isopen, long id, List<HeroPalaceData> mPalaceDatas, int state)
        {
            mState = state;
            mHeroPalaceDatas = mPalaceDatas;
            m_Name = name;
            isOpen = isopen;
            baseConfig = ConfigManager.Instance.GetConfigFromDic<HeroPalaceGroupConfig>(id);
        }
    }
}
