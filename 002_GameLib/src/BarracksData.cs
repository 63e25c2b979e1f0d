/*
 * Holds the barracks building's level configs and turns them into recruitment figures. The
 * constructor loads every BarracksConfig, and GetConfigByLv picks one by level, caching the entry
 * for the current level. The cost and time calculations read the chosen config's recruitOnceCost
 * table and adjust it through AddAttrModel. GetCurrentUseItemCanRecruitCount combines those costs
 * with bag counts to find how many soldiers can be recruited right now.
 */
using HonorCore.Config;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public class BarracksData : BuildingItemData
    {
        /// <summary>
        /// Filled once by ConfigManager in the constructor; the level lookups below search this
        /// list by id.
        /// </summary>
        private List<BarracksConfig> m_nConfig = new List<BarracksConfig>();

        public BarracksData(long sid) : base(sid)
        {
            ConfigManager.Instance.GetConfigDic<BarracksConfig>(m_nConfig);
        }

        /// <summary>
        /// Cache of the config for the current LV; it is reloaded when its id no longer matches the
        /// level, such as after an upgrade.
        /// </summary>
        private BarracksConfig nowLvConfig;

        public BarracksConfig GetConfigByLv(int lv = -1)
        {
            // A negative level, including the default -1, means the building's current LV.
            if (lv < 0)
            {
                lv = LV;
            }

            // Levels past the end are clamped to Count - 1, so asking for the level after the last
            // one returns the last config.
            if (lv >= m_nConfig.Count)
            {
                lv = m_nConfig.Count - 1;
            }

            if (lv == LV)
            {
                if (nowLvConfig == null || nowLvConfig.id != lv)
                {
                    nowLvConfig = GetConfigById(lv);
                }

                return nowLvConfig;
            }

            return GetConfigById(lv);
        }
        private BarracksConfig GetConfigById(int lv)
        {
            for (var i = 0; i < m_nConfig.Count; i++)
            {
                if (m_nConfig[i].id == lv)
                {
                    return m_nConfig[i];
                }
            }
            // Returns null when no config has this id, and callers that read a field from the
            // result will then throw.
            return null;
        }

        public List<KeyValuePair<string, string>> GetPromotion(int curLv, bool isShowOffset = true)
        {
            List<KeyValuePair<string, string>> curLvPromotion = new List<KeyValuePair<string, string>>();
            // With offset, the entry is "+N", where N is the attribute-adjusted limit at curLv + 1
            // minus the limit at curLv. Because of the clamp in GetConfigByLv, N is 0 at the top
            // level. Without offset, the raw limit is shown with no attributes applied.
            if (isShowOffset)
            {
                curLvPromotion.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_BarrackDisplay_2"), string.Format("+{0}", (BarracksModel.Inst.GetOnceRecruitLimit(curLv + 1, true) - BarracksModel.Inst.GetOnceRecruitLimit(curLv, true)))));
            }
            else
            {
                curLvPromotion.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_BarrackDisplay_2"), BarracksModel.Inst.GetOnceRecruitLimit(curLv, false).ToString()));
            }
            return curLvPromotion;
        }

        public List<ItemData> CalcCostItemWithNum(int num = 1)
        {
            List<ItemData> res = new List<ItemData>();
            num = Mathf.Max(0, num);
            List<AddAttrType> attrTypes = new List<AddAttrType>()
            {
                AddAttrType.Barrack_Summon_Cost,
                AddAttrType.Summon_Cost
            };
            // Entry 0 of recruitOnceCost is read by CalcCostTimeWithNum, so item costs start at
            // index 1. Each entry holds an item sid and an amount.
            long[][] costArr = GetConfigByLv().recruitOnceCost;
            for (int i = 1; i < costArr.Length; i++)
            {
                ItemData data = ItemData.GetNewItemData(costArr[i][0]);
                int curSingleCost = (int)costArr[i][1];
                double finalCost = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(curSingleCost, attrTypes);
                // The adjusted amount is the cost for 10000 recruits and is scaled by num/10000,
                // then rounded up. For example, 5000 with num 3 gives ceil(1.5) = 2.
                data.count = Mathf.CeilToInt(Convert.ToSingle(finalCost * num / 10000d));
                res.Add(data);
            }
            return res;
        }

        public int GetCurrentUseItemCanRecruitCount()
        {
            int maxNum = BarracksModel.Inst.Data.CanRecruitNum;

            //遍历每种消耗
            List<ItemData> itemDatas = CalcCostItemWithNum(10000);
            for (int i = 0; i < itemDatas.Count; i++)
            {
                long caseOfFatKill = (BagManager.Inst.GetItemDataCountBySid(itemDatas[i].sid) + 1) * 10000;
                // Gives a first estimate per item. With 4 owned and a cost of 5000,
                // (4+1)*10000/5000 = 10, and then 10 - 1 = 9.
                long maxRecruitCnt = Mathf.CeilToInt((float) caseOfFatKill/itemDatas[i].count);
                //如果当前拥有的某道具不足以招募上限,计算当前拥有的某道具能招募的上限
                maxNum = (int)Mathf.Min(Mathf.Clamp(maxRecruitCnt - 1, 0, maxRecruitCnt), maxNum);
            }

            List<ItemData> costItems = BarracksModel.Inst.Data.CalcCostItemWithNum(maxNum);
            // The estimate can still cost more than the bag holds: 9 recruits cost ceil(4.5) = 5.
            // The loop lowers the count one step at a time until the bag covers it (8 costs 4), or
            // returns 0.
            while (!BagManager.Inst.CheckItemCountEnough(costItems, false))
            {
                //在对比一遍,直到材料足够为止
                costItems = BarracksModel.Inst.Data.CalcCostItemWithNum(--maxNum);
                if (maxNum <= 0)
                {
                    return 0;
                }
            }
            return maxNum;
        }

        public long CalcCostTimeWithNum(int num = 1)
        {
            if (num < 1)
            {
                return 0;
            }
            // The time for one recruit is stored scaled by 10000. For example, 500 with num 30
            // gives ceil(1.5) = 2, which is then shortened by the barracks speed attributes.
            int curSingleTime = Mathf.CeilToInt(GetConfigByLv().recruitOnceCost[0][0] / 10000.0f * num);
            return AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.Barrack, curSingleTime);
        }

        public int CanRecruitNum
        {
            get
            {
                //拿当前带兵上限和一次最大招募比取小值
                int actualCanRecruitNum =  Mathf.Min(DrillGroundModel.Inst.Data.BarracksSurplusCapacity, BarracksModel.Inst.OnceRecruitLimit);
                return actualCanRecruitNum;
            }
        }
    }
}
