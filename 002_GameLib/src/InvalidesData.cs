/*
 * Holds the hospital building's wounded-troop count and turns its level table into treatment
 * numbers. The per-level config list is filled once in the constructor. GetConfigByLv picks a row,
 * and the limit, cost and time methods read countLimit, treatOnceLimit and treatOnceCost from it,
 * passing them through AddAttrModel for bonuses. The wounded count changes only through InitData,
 * AddWoundeCount and UseWoundeCount; the last two clamp the change and raise OnInvalidesUpdate.
 * GetMaxTreatNum_ResLimit combines these values to find how many troops the bag's items can pay
 * for.
 */
using System;
using System.Collections.Generic;
using HonorCore.Enent;
using UnityEngine;

namespace GameLib
{
	/// <summary>
	/// 伤兵数据
	/// </summary>
	public class InvalidesData : BuildingItemData
	{
		/// <summary>
		/// Current wounded troops. AddWoundeCount and UseWoundeCount clamp every change to it,
		/// while InitData sets it unchecked.
		/// </summary>
		private int woundedCount;
		/// <summary>
		/// Cached config for the building's current LV. GetConfigByLv replaces it whenever its id
		/// no longer matches LV.
		/// </summary>
		private InvalidesConfig nowLvConfig;
		/// <summary>
		/// All level rows. GetConfigByLv looks them up by their id field, which it treats as the
		/// level.
		/// </summary>
		private List<InvalidesConfig> m_nConfig = new List<InvalidesConfig>();

		public InvalidesData(long sid) : base(sid)
		{
			HonorCore.Config.ConfigManager.Instance.GetConfigDic(m_nConfig);
		}

		/// <summary>
		/// 依据统一升级接口返回的数据,初始化自身模型数据.
		/// </summary>
		/// <returns></returns>
		public int InitData(int _woundedCount)
		{
			// Assigns and returns the count in one expression, with no clamping and no update
			// event.
			return this.woundedCount = _woundedCount;
		}

		/// <summary>
		/// 现在的伤兵数量
		/// </summary>
		public int NowWoundedCount
		{
			get { return woundedCount; }
		}

		/// <summary>
		/// 根据等级获取伤兵配置
		/// </summary>
		/// <param name="lv">某个等级</param>
		/// <returns></returns>
		public InvalidesConfig GetConfigByLv(int lv = -1)
		{
			// Any negative level means the building's own level. Levels past the table end clamp
			// to the last index, so with 5 rows a level of 7 becomes 4.
			if (lv < 0)
			{
				lv = LV;
			}
			if (lv >= m_nConfig.Count)
			{
				lv = m_nConfig.Count - 1;
			}
			// Only the current level is cached. A level above the table no longer equals LV after
			// clamping, so it is looked up on every call.
			if (lv == LV)
			{
				if (null == nowLvConfig || nowLvConfig.id != lv)
				{
					nowLvConfig = GetConfigById(lv);
				}
				return nowLvConfig;
			}
			else
			{
				return GetConfigById(lv);
			}
		}

        /// <summary>
        /// Linear search by id; returns null when no row has that id.
        /// </summary>
        private InvalidesConfig GetConfigById(int lv)
        {
            for (int i = 0; i < m_nConfig.Count; i++)
            {
                if (m_nConfig[i].id == lv)
                {
                    return m_nConfig[i];
                }
            }
            return null;
        }

		/// <summary>
		/// 获取医院存放兵数量上限
		/// </summary>
		/// <param name="lv"></param>
		/// <returns></returns>
		public int GetStorageSoldierMaxNum(bool isAddAttr, int lv = -1)
		{
			if (lv == -1)
			{
				lv = LV;
			}
			// With isAddAttr, both listed attribute types are applied to the base limit, and the
			// result is truncated to int.
			var count = GetConfigByLv(lv).countLimit;

			if (isAddAttr)
			{
				var list = new List<AddAttrType>
				{
					AddAttrType.WoundedSoilder_MaxNum,
					AddAttrType.SociatyArmy_Solder_WoundedStorge
				};
				var attrValue = (int) AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(count, list);
				return attrValue;
			}
			
			return count;
		}

		/// <summary>
		/// 兵营剩余容量
		/// </summary>
		public int BarracksSurplusCapacity
		{
			get
			{
				// Can go below zero when the boosted limit has fallen under the current count, so
				// it is floored at 0. AddWoundeCount uses this value as its cap.
				var temp = GetStorageSoldierMaxNum(true) - woundedCount;
				if (temp < 0) temp = 0;
				return temp;
			}
		}

		/// <summary>
		/// 计算治疗伤兵需要到的材料
		/// </summary>
		/// <param name="num">伤兵数量</param>
		/// <returns></returns>
		public List<ItemData> CalcCostItemWithNum(int num = 1)
		{
			var list = new List<ItemData>();
			if (num < 0)
			{
				num = 0;
			}
			var nowLvCostList = GetConfigByLv().treatOnceCost;
			// Row 0 holds the per-10000 treatment time read by CalcCostTimeWithNum, so item rows
			// start at 1. Each item row is [item sid, amount per 10000 troops].
			for (int i = 1; i < nowLvCostList.Length; i++)
			{
				var cost = ItemData.GetNewItemData(nowLvCostList[i][0]);
				var costValue = (int)nowLvCostList[i][1];

				var costAddAttrValue = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(costValue, AddAttrType.WoundedSoilder_Cost);
				
				// The bonus is applied to the per-10000 amount before scaling, and the result is
				// rounded up. For example, 500 per 10000 for 30 troops gives 1.5, which is charged
				// as 2.
				cost.count = Mathf.CeilToInt(Convert.ToSingle( costAddAttrValue * num / 10000d));
				list.Add(cost);
			}
			return list;
		}

		/// <summary>
		/// 在给出的治疗伤兵治疗时间上限下比较治疗伤兵的上限值.
		/// </summary>
		/// <returns></returns>
		public int GetMaxTreatNum_ResLimit()
		{
			// Reads through InvalidesModel.Inst.Data, the hospital model held by BuildingManager,
			// rather than this instance's own fields.
			int storeNum = Mathf.Min(InvalidesModel.Inst.Data.NowWoundedCount,InvalidesModel.Inst.Data.CanTreatNum);//这里只是资源够的情况下,伤兵数和治疗容量的最小值.
			List<ItemData> itemDataSid = InvalidesModel.Inst.Data.CalcCostItemWithNum(10000);//每万人的消耗
			for (int index = 0; index < itemDataSid.Count; index++)
			{
				//某资源 * 10000 占 所能治疗伤兵(储量为p)
				var tempv = (BagManager.Inst.GetItemDataCountBySid(itemDataSid[index].sid) + 1) * 10000;
				//储存满这件资源还能缓存的伤兵上限
				var storeCount = Mathf.CeilToInt((float) tempv / itemDataSid[index].count);
				// Each item caps the count at ceil((held+1)*10000/costPer10000) minus 2, floored
				// at 0. Holding 99 of an item that costs 500 per 10000 gives 2000, which is capped
				// to 1998.
				storeNum = Mathf.Min(Mathf.Clamp(storeCount - 2, 0, storeCount), storeNum);
			}

			var itemDataCountList = InvalidesModel.Inst.Data.CalcCostItemWithNum(storeNum);
			//将治疗人员和治疗时间同时照顾情况下之前尚未清除的材料.
			while (BagManager.Inst.CheckItemCountEnough(itemDataCountList, false) == false)
			{
				//递减至服务器认为合理的伤兵数值(因为考虑到治疗伤兵容量的近4位数,没有替代方案前只能如此进行数值修改)
				itemDataCountList = InvalidesModel.Inst.Data.CalcCostItemWithNum(--storeNum);
				// The estimate can still be unaffordable because each item's cost is rounded up.
				// The count therefore drops one at a time until the bag check passes, and reaching
				// 0 returns 0.
				if (storeNum <= 0) return 0;
			}

			return storeNum;
		}

		/// <summary>
		/// 计算治疗伤兵花费时间
		/// </summary>
		/// <param name="num"></param>
		/// <returns></returns>
		public long CalcCostTimeWithNum(int num = 1)
		{
			if (num < 1)
			{
				return 0;
			}
			// Row 0's first value is the time per 10000 troops, so 600 for 50 troops gives 3.
			// Speed bonuses for the Invalides queue are then applied.
			var t = Mathf.CeilToInt(GetConfigByLv().treatOnceCost[0][0] / 10000f * num);
			t = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.Invalides, t);

			return t;
		}

		/// <summary>
		/// 剩余治疗人数
		/// </summary>
		public int CanTreatNum
		{
			get
			{
				var limitNum = GetTreatNumLimit(LV, true);
				// Capped both by the boosted per-treatment limit at the current level and by the
				// troops actually wounded.
				return Mathf.Min(woundedCount, limitNum);
			}
		}

		/// <summary>
		/// 获取伤兵治疗上限
		/// </summary>
		/// <param name="lv"></param>
		/// <returns></returns>
		public int GetTreatNumLimit(int lv, bool isShowAttr)
		{
			var TreatLimit = GetConfigByLv(lv).treatOnceLimit;
			if (isShowAttr)
			{
				TreatLimit = (int) AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(TreatLimit, AddAttrType.WoundedSoilder_Recover_MaxNum);
			}
			return TreatLimit;
		}

		/// <summary>
		/// 增加伤兵,如果达到上限,取剩余容量为增加量
		/// </summary>
		/// <param name="count"></param>
		public void AddWoundeCount(int count)
		{
			// Negative counts add nothing, and any excess beyond the free capacity is dropped. The
			// update event fires even when nothing was added.
			var addWounde = Mathf.Clamp(count, 0, BarracksSurplusCapacity);
			woundedCount += addWounde;
			Main.Inst.GlobalEvent.DispatchEvent(eName.OnInvalidesUpdate);
		}

		/// <summary>
		/// 使用伤兵
		/// </summary>
		/// <param name="count"></param>
		public void UseWoundeCount(int count)
		{
			// Removal is capped at the current count, so the count never goes below zero.
			var removeCount = Mathf.Clamp(count, 0, woundedCount);
			woundedCount -= removeCount;
			Main.Inst.GlobalEvent.DispatchEvent(eName.OnInvalidesUpdate);
		}
	}
}
