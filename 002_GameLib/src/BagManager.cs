/*
 * Holds the player's inventory as one Bag per ItemBagType value and routes every add, remove,
 * refresh and count to the bag chosen by each item's GetBagType. Items whose IsResType is set
 * never enter a bag; they are counted, added, spent and synced through PlayerModel's coin totals
 * instead. Changes go out as GlobalEvent events: one per item and, for batches, one carrying the
 * list of touched bag types. The card and equipment bags also serve hero and gear queries, and
 * static parsers turn server Erlang arrays into bag contents, items and awards. A lazily built
 * singleton owns this state, and Dispose resets it so the next access builds a fresh one.
 */
using System;
using HonorCore;
using System.Collections.Generic;
using HonorFore.App;
using HonorCore.Net.Erl;
using HonorCore.Config;
using HonorCore.Net;
using HonorCore.Misc;

namespace GameLib
{
	/// <summary>
	/// Indexes by position in Enum.GetValues while GetBag indexes by numeric value, so the two
	/// agree only when ItemBagType values run 0, 1, 2 and so on.
	/// </summary>
	public class BagManager : ModelBase
	{
		/// <summary>
		/// One bag per ItemBagType value, sized once in the constructor from the Bag_MaxCount
		/// global definition.
		/// </summary>
		private Bag[] _bags;
		/// <summary>
		/// Picks the item subclass from the bag the data came from, so the card bag holds RoleData
		/// and the equipment bag holds EquipData, which the hero and gear queries below rely on
		/// when they cast with as.
		/// </summary>
		public static ItemData ReadItemInfo(ItemBagType bagType, ErlArray array)
		{
			ItemData itemData = null;
			if (bagType == ItemBagType.equipment)
			{
				itemData = new EquipData(array);
			}
			else if (bagType == ItemBagType.card)
			{
				itemData = new RoleData(array);
			}
			else
			{
				itemData = new ItemData(array);
			}
			return itemData;
		}

		/// <summary>
		/// Builds every bag before registering the event handlers, so a dispatched update never
		/// finds the bag array missing.
		/// </summary>
		public BagManager()
		{	
			Array bagTypeArray = Enum.GetValues(typeof(ItemBagType));
			_bags = new Bag[bagTypeArray.Length];
			for (int i = 0; i < _bags.Length; i++)
			{
				// Capacity is looked up per type; a type absent from the config string gets the
				// default in its first field.
				int maxCapacity = getBagMaxCapacity((ItemBagType)bagTypeArray.GetValue(i));
				_bags[i] =  new Bag((ItemBagType)bagTypeArray.GetValue(i), maxCapacity);
			}

			if (null != AppMain.Instance)
			{
				// Every new instance registers these handlers on the GlobalEvent of its session:
				// after Dispose the next one is made at its first use.
				AppMain.Instance.GlobalEvent.AddEvent(eName.AddAttrUpdate, UpdateAllHeroAttr);
				AppMain.Instance.GlobalEvent.AddEvent(eName.OnUpdateProp, UpdateAllHeroAttributeByType);
			}
		}

        /// <summary>
		/// 获取指定的分类背包
		/// </summary>
		/// <param name="bagType"></param>
		/// <returns></returns>
		public Bag GetBag(int bagType)
        {
            // No range check: an int outside the array throws IndexOutOfRangeException instead of
            // returning null.
            return _bags[bagType];
        }

		public Bag GetBag(ItemBagType bagType)
        {
            return GetBag((int)bagType);
        }

        /// <summary>
        /// 释放
        /// </summary>
        public override void Dispose()
        {
            // Clears the current bags and the static instance: the next use makes a fresh one,
            // whose handlers join the next session's GlobalEvent (the logout clears the events
            // after this). References still held to the old instance keep pointing at the emptied bags.
            base.Dispose();

            // Each bag is cleared in place rather than replaced, which is why old references see
            // empty bags.
            for (int i = 0; i < _bags.Length; i++)
            {
				_bags[i].Clear();
            }
            // With the singleton cleared, the next Inst access runs the constructor again and so
            // re-registers both handlers.
            _inst = null;
        }
		/// <summary>
		/// 通过Sid获取物品
		/// </summary>
		/// <param name="sid"></param>
		/// <returns></returns>
		public ItemData GetItemDataBySid(long sid)
        {
			// A sid of zero or less never reaches the bags; the caller still gets a non-null item
			// with count 0, as it also does when nothing matches.
			if (sid <= 0)
				return ItemData.GetNewItemData(sid, count: 0);
			List<ItemData> itemData = null;
            // Bags are searched in array order and the first stack of the first bag holding the
            // sid wins, so other stacks of the same sid are ignored here.
            for (int i = 0; i < _bags.Length; i++)
            {
                itemData = _bags[i].GetItemDatasBySid(sid);
				if (itemData != null && itemData.Count > 0)
                {
                    return itemData[0];
                }
            }
			return ItemData.GetNewItemData(sid, count: 0);
        }

		/// <summary>
		/// 获取所有背包下的物品详细信息
		/// </summary>
		/// <returns></returns>
		public List<ItemData> GetItemListWithBagTypeAndChildType(ItemBagType bagType, ItemChildType childType)
		{
			return GetBag(bagType).GetItemListWithChildType(childType);
		}

		/// <summary>
		/// 获取所有资源点
		/// </summary>
		/// <returns></returns>
		public List<ItemData> GetRecoveryItemListWithResType(ResType resType)
		{
			// Only goods-bag items of the recovery_goods and box_Res child types are candidates.
			List<ItemData> recoveryItems = GetBag(ItemBagType.goods).GetItemListWithChildType(ItemChildType.recovery_goods, ItemChildType.box_Res);
			List<ItemData> matchingItems = new List<ItemData>();
			for (int i = 0; i < recoveryItems.Count; i++)
			{
				ItemData data = recoveryItems[i];
				// Items whose useResult is empty or whose first row is empty are skipped before
				// indexing, so a bare config row cannot throw here.
				if (data.baseData.useResult.Length != 0 && data.baseData.useResult[0].Length != 0)
				{
					// The first field of the first useResult row is read as an int and cast to
					// ResType; an item is kept only when that value equals resType.
					ResType type = (ResType)StringUtils.Str2Int(data.baseData.useResult[0][0]);
					if (type == resType)
					{
						matchingItems.Add(data);
					}
				}
			}

			return matchingItems;
		}

		/// <summary>
		/// 获取Sid相同的所有物品(只限非装备（装备需要Uid筛选）)
		/// </summary>
		/// <returns></returns>
		public List<ItemData> GetItemDatasBySid(long sid)
		{
			// Returns null for a non-positive sid but an empty list when nothing matches, so
			// callers must handle both.
			if (sid <= 0)
				return null;
			List<ItemData> list = new List<ItemData>();
			List<ItemData> listTemp = null;
			for (int i = 0; i < _bags.Length; i++)
			{
				listTemp = _bags[i].GetItemDatasBySid(sid);
				// Results from all bags are concatenated, so the list holds every stack of that
				// sid across the inventory.
				if (listTemp != null)
					list.AddRange(listTemp);
			}
			return list;
		}

		/// <summary>
		/// 获取物品的数量(只限非装备（装备需要Uid筛选）)
		/// </summary>
		/// <returns></returns>
		public int GetItemDataCountBySid(long sid)
		{
			// A template item from the sid decides whether the sid is a resource; a null template
			// means the sid is unknown and counts as 0.
			ItemData itemData = ItemData.GetNewItemData(sid);
			if (itemData == null)
				return 0;
			if (itemData.IsResType)
			{
				// Resource totals come from PlayerModel and are cast to int, so the bags are never
				// consulted for them.
				return (int)PlayerModel.Inst.GetCoinCount((ResType)sid);
			}
			else
			{
				int count = 0;
				List<ItemData> list = GetItemDatasBySid(sid);
				if (list == null || list.Count == 0)
					return count;
				// Stacks are summed across every bag, e.g. stacks of 5 and 3 of one sid give 8.
				for (int i = 0; i < list.Count; i++)
				{
					count += list[i].count;
				}
				return count;
			}
			
        }
		
		/// <summary>
		/// 根据配表二位数组返回一个List
		/// </summary>
		/// <returns></returns>
		public List<ItemData> GetItemListForConfig(long[][] arr, int Rate = 1)
		{
			return GameUtils.GetItemListForConfig(arr, Rate);
		}

		/// <summary>
		/// 根据配表二位数组返回一个List
		/// </summary>
		/// <returns></returns>
		public List<ItemData> GetItemListForConfig(string[][] arr, int Rate = 1)
		{
			return GameUtils.GetItemListForConfig(arr, Rate);
		}

		/// <summary>
        /// 检测数量是否够
        /// </summary>
        /// <param name="needSid"></param>
        /// <returns></returns>
		public bool CheckItemCountEnough(long[][] arr, bool bNotice = false, int num = 1)
		{
			// The config rows become an item list with num passed as the rate, and each resulting
			// item is then checked in turn.
			List<ItemData> list = GetItemListForConfig(arr, num);
			return CheckItemCountEnough(list, bNotice);
		}

		/// <summary>
		/// sid,sid,sid格式
		/// </summary>
		/// <param name="sid"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public bool CheckItemCountEnough(long sid, int count, bool bNotice = false)
        {
            // Wraps the sid and count in a template item so the single-item check below does the
            // work.
            return CheckItemCountEoungh(ItemData.GetNewItemData(sid, count: count), bNotice);
        }

		public bool CheckItemCountEnough(List<ItemData> data, bool bNotice = false)
        {
			for (int i = 0; i < data.Count; i++)
			{
				// Stops at the first shortfall, so with bNotice set only that first missing item
				// produces a notice.
				if (!CheckItemCountEoungh(data[i], bNotice))
					return false;
			}
            return true;
        }

        /// <summary>
        /// 检查物品总量
        /// </summary>
        /// <param name="itemData"></param>
        /// <param name="bNotice"></param>
        /// <returns></returns>
		public bool CheckItemCountEoungh(ItemData data, bool bNotice = false, string _noticeAdd = "")
		{
			// A null item counts as not enough rather than throwing.
			if(data == null)
				return false;
			if (data.IsResType)
			{
				// Resources go to PlayerModel, which handles both the comparison and the notice;
				// the suffix is passed along.
				return PlayerModel.Inst.CheckCoinEnough((ResType)data.sid, data.count, bNotice, _noticeAdd);
			}

			// Compares the total across all bags with the required count, e.g. 8 owned against 10
			// needed gives false.
			var ret = GetItemDataCountBySid(data.sid) >= data.count;
			if (!ret && bNotice)
			{
				// The notice is the item name, a localized text and the optional suffix, joined in
				// that order.
				PopViewManager.Instance.ShowFloatView(data.name + Lang.get("BagManager_1") + _noticeAdd);
			}
			return ret;
		}

		/// <summary>
		/// 添加物品
		/// </summary>
		/// <param name="itemData"></param>
		private void AddItemDataB(ItemData itemData, bool isNew = false)
		{
			// Resources are credited to PlayerModel and return early, so no bag event is raised
			// for them.
			if (itemData.IsResType)
			{
				PlayerModel.Inst.AddCoinResource((ResType)itemData.sid, itemData.count);
				return;
			}
			var bagType = itemData.GetBagType;

			// The bag is chosen from the item's own GetBagType, so the item must map to a real bag
			// type.
			GetBag(bagType).AddItemData(itemData, isNew);
			// A hero added in play (a summon) takes its first full update, which overwrites
			// the base estimate of RoleData's constructor.
			(itemData as RoleData)?.OnUpdateProp();
			// Raised once per item, before the batch's sorting and list event in AddItemData.
			Main.Inst.GlobalEvent.DispatchEvent(eName.OnBagItemAdd, itemData);
		}

		/// <summary>
		/// Goes through the list overload so single adds also get the bag sort and the list event.
		/// </summary>
		public void AddItemData(ItemData itemData, bool isNew = false)
		{
			List<ItemData> tempList = new List<ItemData>();
			tempList.Add(itemData);
			AddItemData(tempList, isNew);
		}

		public void AddItemData(List<ItemData> _list, bool isNew = false)
		{
			// Gets one entry per non-resource item, so a bag can appear more than once; it is then
			// sorted more than once and listeners see the repeats.
			List<ItemBagType> tempBagTypeList = new List<ItemBagType>();
			for (int i = 0; i < _list.Count; i++)
			{
				AddItemDataB(_list[i], isNew);
				if (!_list[i].IsResType)
				{
					tempBagTypeList.Add(_list[i].GetBagType);
				}
			}
			// When every item was a resource, no bag is sorted and OnBagItemAddOutBagList is not
			// raised.
			if (tempBagTypeList.Count > 0)
			{
				for (int i = 0; i < tempBagTypeList.Count; i++)
				{
					GetBag(tempBagTypeList[i]).ItemSortById();
				}
				Main.Inst.GlobalEvent.DispatchEvent(eName.OnBagItemAddOutBagList, tempBagTypeList);
			}
		}

		/// <summary>
		/// 操作物品的接口
		/// </summary>
		/// <param name="oldData"></param>
		/// <param name="newData"></param>
		public void RefreshItemData(ItemData data, bool IsEvent = true)
		{
			// For resources, data.count is taken as the new absolute total and written over the
			// current one.
			if (data.IsResType)
			{
				// A positive UseUpNum is announced as a deletion of that amount before the total
				// is synced, so listeners see what was used.
				if (data.UseUpNum > 0)
				{
					Main.Inst.GlobalEvent.DispatchEvent(eName.OnBagItemDel, ItemData.GetNewItemData(data.sid, data.uid, data.UseUpNum));
				}
				PlayerModel.Inst.SyncCoinCount((ResType)data.sid, data.count);
			}
			else
			{
				// Non-resource items are refreshed by their own bag; this branch raises no event
				// of its own.
				GetBag(data.GetBagType).RefreshItemData(data);
			}

			
		}

		/// <summary>
		/// 删除物品
		/// </summary>
		/// <param name="itemData"></param>
		private void RemoveItemDataB(ItemData itemData, int count, bool isEvent = true)
		{
			// For resources, the count argument rather than the item's count is spent through
			// PlayerModel.
			if (itemData.IsResType)
			{
				PlayerModel.Inst.UseCoinResource((ResType)itemData.sid, count);
				return;
			}
			var bagType = itemData.GetBagType;
			// isEvent only reaches the bag; the OnBagItemDel below is raised whatever its value.
			GetBag(bagType).RemoveItemData(itemData, count, isEvent);

            Main.Inst.GlobalEvent.DispatchEvent(eName.OnBagItemDel, itemData);
        }

		public void RemoveItemData(ItemData itemData, int count, bool isEvent = true)
		{
			var _list = new List<ItemData> ();
			// The count is set on the object Clone returns, which then carries the amount to
			// remove through the list overload.
			itemData = itemData.Clone () as ItemData;
			itemData.count = count;
			_list.Add (itemData);
			this.RemoveItemData (_list, isEvent);
		}

		public void RemoveItemData(long sid, int count, bool isEvent = true)
		{
			// A template built from the sid stands for the item, so the bag removes by that sid's
			// data.
			ItemData itemData = ItemData.GetNewItemData(sid);
			RemoveItemData(itemData, count, isEvent);
		}

		/// <summary>
		/// Each item's own count is the amount removed, so callers must set count to the quantity
		/// to take away.
		/// </summary>
		public void RemoveItemData<T>(List<T> itemDatas, bool isEvent = true) where T : ItemData
		{
			List<ItemBagType> tempBagTypeList = new List<ItemBagType>();
			for (int i = 0; i < itemDatas.Count; i++)
			{
				var _itemData = itemDatas[i];
				RemoveItemDataB(_itemData, _itemData.count, isEvent);
				if (!_itemData.IsResType)
				{
					tempBagTypeList.Add(_itemData.GetBagType);
				}
			}
			// Unlike adding, removal does not re-sort the touched bags; it only raises the list
			// event when a non-resource item was present.
			if (tempBagTypeList.Count > 0)
			{
				Main.Inst.GlobalEvent.DispatchEvent(eName.OnBagItemDelOutBagList, tempBagTypeList);
			}
		}

		public void RemoveItemDataForConfig(long[][] arr, int num = 1)
		{
			// Config rows are turned into items with num as the rate and then removed in a single
			// batch.
			List<ItemData> itemDatas = GetItemListForConfig(arr, num);
			RemoveItemData(itemDatas);
		}

		/// <summary>
		/// 通过id移除数据
		/// </summary>
		/// <param name="itemDataId"></param>
		public ItemData RemoveItemDataByUid(ItemBagType bagType, string uid, bool isEvent = true)
		{
            // Goes straight to the bag, so this manager raises neither OnBagItemDel nor the list
            // event.
            return GetBag(bagType).RemoveItemDataByUid(uid, isEvent);
        }

        /// <summary>
        /// 通过数据获得到id
        /// </summary>
        /// <param name="itemData"></param>
        /// <returns></returns>
        public int GetIndexByItemData(ItemBagType bagType, ItemData itemData)
        {
			// Index lookup is per bag, so the result is a position inside bagType's bag only.
			return GetBag(bagType).GetIndexByItemData(itemData);
		}

        /// <summary>
        /// 通过分类和uid获取物品信息
        /// </summary>
        /// <param name="bagType"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        public ItemData GetItemDataByUid(ItemBagType bagType, string uid)
        {
			// Returns whatever the bag returns for an unknown uid; callers below test for null.
			return GetBag(bagType).GetItemDataByUid(uid);
		}

		/// <summary>
		/// 通过index获取物品信息
		/// </summary>
		/// <param name="index"></param>
		/// <param name="bagType"></param>
		/// <returns></returns>
		public ItemData GetItemByIndex(ItemBagType bagType, int index)
		{
			// Position refers to the bag's current order, which AddItemData and ReadBagInfo change
			// by sorting.
			return GetBag(bagType).GetItemByIndex(index);
		}

		#region  Role

		/// <summary>
		/// 根据uid获取Role
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		public RoleData GetRoleDataByUid(string uid)
		{
            // The as cast yields null both for an unknown uid and for an entry that is not
            // RoleData.
            return GetBag(ItemBagType.card).GetItemDataByUid(uid) as RoleData;
		}

        /// <summary>
        /// 获得全部的Role
        /// </summary>
        /// <returns></returns>
        public List<RoleData> GetAllRole()
        {
            // Builds a new list on each call, so callers may modify it without touching the bag.
            return GetRoleData();
        }

		/// <summary>
		/// 获取拥有的英雄数量
		/// </summary>
		/// <returns></returns>
		public int GetAllRoleCount()
		{
			// GetRoleData never returns null, so the null check only guards the fallback 0.
			List<RoleData> roles = GetAllRole();
			if (roles != null)
				return roles.Count;
			return 0;
		}

        /// <summary>
        /// 返回所有卡牌
        /// </summary>
        /// <returns></returns>
        public List<RoleData> GetRoleData()
        {
			List<RoleData> rdList = new List<RoleData>();
			Bag bag = GetBag(ItemBagType.card);
			// Every card-bag entry is added after an as cast, so the list matches the bag one to
			// one, in bag order.
			List<ItemData> list = bag.GetAllList;
			for (int i = 0; i < list.Count; i++)
            {
                RoleData rd = list[i] as RoleData;
                rdList.Add(rd);
            }
            return rdList;
        }

		/// <summary>
		/// 获取卡牌 	大于多少级的
		/// </summary>
		/// <returns></returns>
		public int GetRoleNumByStar(int star)
		{
			// Counts heroes at or above the given star, e.g. stars 1, 3 and 5 with star 3 give 2.
			int k = 0;
			List<RoleData> roles = GetAllRole();
			for(int i=0;i<roles.Count;i++)
			{
				if(roles[i].Star >= star)
				{
					k ++;
				}
			}
			return k;
		}

		/// <summary>
		/// 升星次数
		/// </summary>
		/// <returns></returns>
		public int GetRoleUpStarTimes()
		{
			int times = 0;
			List<RoleData> roles = GetAllRole();
			for(int i=0;i<roles.Count;i++)
			{
				// Per hero the count is (Star - 1) * 11 + StarActionNumber, e.g. Star 3 with 4
				// actions gives 2 * 11 + 4 = 26, and Star 1 with 0 actions gives 0.
				times += (roles[i].Star-1) * 11 + roles[i].StarActionNumber;
			}
			return times;
		}

		/// <summary>
		/// 升星兵的数量  大于多少级的
		/// </summary>
		/// <returns></returns>
		public int GetSoldierNumByLv(int lv)
		{
			int k = 0;
			List<RoleData> roles = GetAllRole();
			for(int i=0;i<roles.Count;i++)
			{
				// Reads SoldierInfo.StarLv, the soldier's level, not the hero's own star.
				if(roles[i].SoldierInfo.StarLv >= lv)
				{
					k ++;
				}
			}
			return k;
		}

		/// <summary>
		/// 觉醒兵的数量
		/// </summary>
		/// <returns></returns>
		public int GetSoldierAwakeNum()
		{
			int k = 0;
			List<RoleData> roles = GetAllRole();
			for(int i=0;i<roles.Count;i++)
			{
				// Sums the SoldierAwakenLv of every hero's soldier config rather than counting
				// heroes.
				k += roles[i].SoldierInfo.config.SoldierAwakenLv;
			}
			return k;
		}

        /// <summary>
        /// 是否有闲置的攻击位置英雄
        /// </summary>
        /// <returns></returns>
        public bool HasIdleAttackNearRole()
        {
            List<RoleData> rdList = new List<RoleData>();
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            // Returns on the first hero whose CurrentFormationIndex is 0 and whose commanderType
            // is Defense, Attack or Assault.
            for (int i = 0; i < list.Count; i++)
            {
                RoleData rd = list[i] as RoleData;
                if (rd.CurrentFormationIndex == 0)
                {
                    var soldierType = (SoldierType)rd.baseConfig.commanderType;
                    if (SoldierType.Defense == soldierType
                        || SoldierType.Attack == soldierType
                        || SoldierType.Assault == soldierType)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 通过sid查找到(只找玩家自己有的英雄,排除boss，敌方角色)
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public List<RoleData> GetRolesBySid(long sid)
		{
			List<RoleData> rdList = new List<RoleData>();
			Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            for (int i = 0; i < list.Count; i++)
			{
				RoleData rd = list[i] as RoleData;
				// Matches on baseConfig.id, while GetRoleBySID below matches on the item's sid.
				var tempSid = rd.baseConfig.id;
				if (tempSid.Equals(sid))
				{
					rdList.Add(rd);
				}
            }
			return rdList;
		}

        /// <summary>
        /// 通过sid查找到第一个有这个Sid的英雄
        /// </summary>
        /// <param name="_SID"></param>
        /// <returns></returns>
        public RoleData GetRoleBySID( long _SID )
        {
            Bag bag = GetBag(ItemBagType.card);
            var list = bag.GetAllList;
            // Returns the first match in bag order, or null when no hero has that sid.
            for( int i = 0; i < list.Count; i ++ )
            {
                RoleData rd = list [i] as RoleData;
                if( rd.sid == _SID )
                {
                    return rd;
                }
            }
            return null;
        }

        /// <summary>
        /// 大于等于某阶数
        /// </summary>
        /// <param name="stage"></param>
        /// <returns></returns>
        public List<RoleData> GetRolesBeyondByStage(int stage)
		{
			List<RoleData> rdList = new List<RoleData>();
			Bag bag = GetBag(ItemBagType.card);
			List<ItemData> list = bag.GetAllList;
			// Keeps heroes whose Stage is at least stage; GetRolesBeyondByLv and
			// GetRolesBeyondByStar below apply the same test to Lv and Star.
			for(int i=0;i< list.Count;i++)
			{
				RoleData rd = list[i] as RoleData;
                if (rd.Stage >= stage)
                {
                    rdList.Add(rd);
                }
            }
            return rdList;
		}

        /// <summary>
        /// 大于某个强化等级的装备
        /// </summary>
        /// <param name="strenth"></param>
        /// <returns></returns>
        private List<EquipData> GetRolesHasEquipmentStrenthBy(int strenth)
        {
            List<EquipData> edList = new List<EquipData>();
			Bag bag = GetBag(ItemBagType.card);
			List<ItemData> list = bag.GetAllList;
			// Only gear worn by heroes in the card bag is collected here;
			// GetEquipDataBeyondByStrength adds the equipment bag's own items.
			for(int i=0;i< list.Count;i++)
			{
				RoleData rd = list[i] as RoleData;
				List<EquipData> listED = rd.GetEquipmentDataList();
				for(int j=0;j<listED.Count;j++)
				{
					if(listED[j].intersify >= strenth)
					{
						edList.Add(listED[j]);
					}
				}
			}
			return edList;
		}

		/// <summary>
		/// 达到某个品质的装备个数的英雄个数
		/// </summary>
		/// <param name="_ReachQuality"></param>
		/// <param name="_ReachEuipmentCount"></param>
		/// <returns></returns>
		public int GetInformationEquipmentReachQualityHeroCount(int _ReachQuality, int _ReachEuipmentCount)
		{
			int _Count = 0;
			// Only heroes that FormationManager lists as in a formation are counted, not the whole
			// card bag.
			List<RoleData> _Roles = FormationManager.Instance.GetAllRoleInFormation ();
			for (int i = 0; i < _Roles.Count; i++) {
				// A hero counts when at least the given number of its equips reach the quality,
				// e.g. quality 4 needing 2 with worn qualities 5, 4, 3 gives 2 and counts.
				if(ReachQualityEquipmentCountIn(_Roles[i] , _ReachQuality) >= _ReachEuipmentCount)
				{
					_Count++;
				}
			}
			return _Count;
		}

		/// <summary>
		/// 达到某个强化等级的英雄个数
		/// </summary>
		/// <param name="_ReachIntersify"></param>
		/// <param name="_EquipmentCount"></param>
		/// <returns></returns>
		public int GetInformationEquipmentReachIntersifyHeroCount(int _ReachIntersify, int _ReachEquipmentCount)
		{
			int _Count = 0;
			List<RoleData> _Roles = FormationManager.Instance.GetAllRoleInFormation ();
			for (int i = 0; i < _Roles.Count; i++) {
				// Same rule as the quality count, applied to the intensify level of each worn
				// equip.
				if(ReachIntersifyEquipmentCountIn(_Roles[i] , _ReachIntersify) >= _ReachEquipmentCount)
				{
					_Count++;
				}
			}
			return _Count;
		}

		/// <summary>
		/// 读单个角色身上的装备品质
		/// </summary>
		/// <param name="_Role"></param>
		/// <param name="_ReachQuality"></param>
		/// <returns></returns>
		private int ReachQualityEquipmentCountIn(RoleData _Role , int _ReachQuality)
		{
			int _Count = 0;
			List<EquipData> _Equips = _Role.GetEquipmentDataList ();
			for(int i=0 ;i<_Equips.Count;i++)
			{
				// Counts worn equips whose quality is at least the threshold; equal counts as
				// reached.
				if(_Equips[i].quality >= _ReachQuality)
				{
					_Count++;
				}
			}
			return _Count;
		}

		/// <summary>
		/// 读单个角色身上的装备强化
		/// </summary>
		/// <param name="_Role"></param>
		/// <param name="_ReachIntersify"></param>
		/// <returns></returns>
		private int ReachIntersifyEquipmentCountIn(RoleData _Role , int _ReachIntersify)
		{
			int _Count = 0;
			List<EquipData> _Equips = _Role.GetEquipmentDataList ();
			for(int i=0 ;i<_Equips.Count;i++)
			{
				// Counts worn equips whose intersify is at least the threshold.
				if(_Equips[i].intersify >= _ReachIntersify)
				{
					_Count++;
				}
			}
			return _Count;
		}

		/// <summary>
		/// 大于等于某等级的卡牌
		/// </summary>
		/// <param name="lv"></param>
		/// <returns></returns>
		public List<RoleData> GetRolesBeyondByLv(int lv)
        {
			List<RoleData> rdList = new List<RoleData>();
			Bag bag = GetBag(ItemBagType.card);
			List<ItemData> list = bag.GetAllList;
			for(int i=0;i< list.Count;i++)
			{
				RoleData rd = list[i] as RoleData;
                if (rd.Lv >= lv)
                {
                    rdList.Add(rd);
                }
            }
            return rdList;
        }

		/// <summary>
		/// 大于等于星数的数量
		/// </summary>
		/// <param name="starNum"></param>
		/// <returns></returns>
		public List<RoleData> GetRolesBeyondByStar(int starNum)
		{
			List<RoleData> rdList = new List<RoleData>();
			Bag bag = GetBag(ItemBagType.card);
			List<ItemData> list = bag.GetAllList;
			for(int i=0;i< list.Count;i++)
			{
				RoleData rd = list[i] as RoleData;
                if (rd.Star >= starNum)
                {
                    rdList.Add(rd as RoleData);
                }
            }
            return rdList;
        }
		/// <summary>
		/// 更新所有卡牌属性
		/// </summary>
		private void UpdateAllHeroAttr(params object[] obj)
		{
			// Handler for AddAttrUpdate: recomputes only the Others part of every hero's
			// properties.
			List<RoleData> roles = GetRoleData();
			for (int i = 0; i < roles.Count; i++)
			{
                roles[i].OnUpdateProp(RoleData.PropModelType.Others);
			}
		}
		/// <summary>
		/// 部分更新（按类型）
		/// </summary>
		/// <param name="obj"></param>
		private void UpdateAllHeroAttributeByType(params object[] obj)
		{
			// Handler for OnUpdateProp: the first argument must be a RoleData.PropModelType, or
			// the cast throws.
			RoleData.PropModelType type = (RoleData.PropModelType)obj[0];
			List<RoleData> roles = GetRoleData();
			for (int i = 0; i < roles.Count; i++)
			{
				roles[i].OnUpdateProp(type);
			}
		}

        /// <summary>
        /// 降PVE属性更新还是默认的全部更新
        /// </summary>
        /// <param name="obj"></param>
        public void UpdateAllHeroPVEAttribute()
		{
			List<RoleData> roles = GetRoleData();
			for (int i = 0; i < roles.Count; i++)
			{
				// Runs the PVE update on every hero; the PVP method below does the same with
				// UpdatePVPProp.
				roles[i].UpdatePVEProp();
			}
		}

        /// <summary>
        /// 英雄PVP的属性更新
        /// </summary>
        /// <param name="obj"></param>
        public void UpdateAllHeroPVPAttribute()
        {
            List<RoleData> roles = GetRoleData();
            for (int i = 0; i < roles.Count; i++)
            {
                roles[i].UpdatePVPProp();
            }
        }
		#endregion

        /// <summary>
		/// 是否有可强化的英雄
        /// 升星
        /// 进阶
        /// 提级
        /// 技能
        /// 装备
		// 升星兵
		// 进化兵
        ///可生产
        /// </summary>
        /// <returns></returns>
        public bool IsExistHeroEnableStrengthen(SoldierType soldierType = SoldierType.None)
        {
            List<RoleData> roles = new List<RoleData>();
			// Reads through Inst, so it sees the current singleton's card bag.
			roles = Inst.GetRoleData();
			bool _isUpStarOrAwaken = false;
			SoldierData soldierData = null;
            for (int i = 0; i < roles.Count; i++)
            {
				// SoldierType.None keeps every hero; any other value keeps only heroes with that
				// commanderType.
				if (soldierType == SoldierType.None || roles[i].baseConfig.commanderType == (int)soldierType)
				{
					// Only heroes in the SLG formation are checked at all.
					if (FormationManager.Instance.IsRoleInSLGFormation(roles[i].uid))
					{
						// 升星
						bool CanRiseStar = roles[i].CanRiseStar(false);
						// 进阶
						bool CanOneKeyRiseStage = roles[i].CanOneKeyRiseStage(false);
						// 提级
						bool CanUpLevel = roles[i].CheckUpLevel();
						// 技能
						bool CanUpSkill = roles[i].CanUpSkill();

						// While the flag is still false, each checked hero's SoldierInfo replaces
						// soldierData, and its IsUpStar or IsAwaken alone can set the flag.
						if(!_isUpStarOrAwaken)
						{
							soldierData = roles[i].SoldierInfo;
							if(soldierData!=null)
							{
								_isUpStarOrAwaken = soldierData.IsUpStar || soldierData.IsAwaken;
							}
						}

						// A hero whose SoldierInfo is null leaves soldierData null, so its upgrade
						// checks are skipped; once the flag is true it stays true and later heroes
						// cannot change the result.
						if (!_isUpStarOrAwaken && soldierData != null)
						{
							if (CanRiseStar || CanOneKeyRiseStage || CanUpSkill || CanUpLevel
							    || roles[i].CanActiveStageCell() || CheckHeroHasBetterEquip(roles[i]))
							{
								_isUpStarOrAwaken = true;
							}
						}						
					}
				}	
            }
            return _isUpStarOrAwaken;
        }

        /// <summary>
        /// 读取背包中的物品
        /// </summary>
        /// <param name="array"></param>
        public void ReadBagInfo(ItemBagType serverBagType, ErlArray array)
		{
			ItemData item = null;
			// Replaces the bag's whole content with the server list; the old items are cleared
			// first.
			Bag bag = GetBag(serverBagType);
            if (bag == null) return;

			bag.Clear();
			ErlArray arrayItem = null;
            int count = array.Value.Length;
			for (int i = 0; i < count; i++)
			{
				arrayItem = (ErlArray)array.Value[i];
				// Empty entries in the server array are skipped, so they never become blank items.
				if (arrayItem.Value.Length != 0)
				{
					item = ReadItemInfo(serverBagType, arrayItem);
					// Each entry is built by ReadItemInfo for this bag type, so a bag always gets
					// the matching subclass.
					bag.AddItemData(item, false, false);
				}
			}

			// Sorting runs only when the server array had entries, so an empty list leaves a
			// cleared, unsorted bag.
			if (count > 0)
			{
				bag.ItemSortById();
			}
		}

		/// <summary>
		/// 获取背包的最大容量
		/// </summary>
		/// <param name="type">物品分类</param>
		/// <returns></returns>
		public int getBagMaxCapacity(ItemBagType type)
        {
			// Format is "default|type+capacity|type+capacity", e.g. "100|1+200|3+50" gives 200 for
			// type 1 and 100 for type 2.
			string config = GameUtils.GetGlobalDef(GlobalDef.Bag_MaxCount);
			string[] strList = config.Split('|');
			// Starts at 1 because field 0 holds the default; the first pair whose type matches
			// wins.
			for (int i = 1; i < strList.Length; i++)
			{
				string[] parts = strList[i].Split('+');
				if (StringUtils.Str2Int(parts[0]) == (int)type)
				{
					return StringUtils.Str2Int(parts[1]);
				}	 
			}
			return StringUtils.Str2Int(strList[0]);
		}

		/// <summary>
		/// 装备
		/// </summary>
		/// <param name="roleUid">英雄uid</param>
		/// <param name="equipUid">装备uid</param>
		public void PutEquip(string roleUid, string equipUid, CallBack callback)
		{
			// Both the hero and the new equip must already be known locally, or the request is
			// never sent and the callback never runs.
			RoleData role = GetItemDataByUid(ItemBagType.card, roleUid) as RoleData;
			if (role == null)
			{
				Log.Error("未找到目标英雄数据:" + roleUid);
				return;
			}
			EquipData equip = GetItemDataByUid(ItemBagType.equipment, equipUid) as EquipData;
			if (equip == null)
			{
				Log.Error("未找到穿戴装备数据:" + equipUid);
				return;
			}
			// All local changes happen inside the callback passed to PutEquipment, so nothing
			// moves before the server answers.
			GameNetBase.getNet<HeroNet>().PutEquipment(roleUid, equipUid, () =>
			{
				// The worn item in the same part is looked up before the role is changed, so the
				// new equip cannot be mistaken for it.
				EquipData formerEquip = role.FindEquipmentWithPart((EquipPart)equip.GetBaseData<EquipConfig>().equipPart);
				RemoveItemDataByUid(ItemBagType.equipment, equipUid);
				if (formerEquip != null)
				{
					//之前有装备处理
					formerEquip.state = 0;
					AddItemData(formerEquip, false);
					// Equip uids are parsed as long here, so a uid that is not numeric throws.
					role.RemoveEquipment(long.Parse(formerEquip.uid));
				}
				{
					//以新装备处理
					long[] equipArr = new long[] { equip.sid, long.Parse(equip.uid), equip.intersify };
					role.AddEquipment(equipArr);
				}
				callback?.Invoke();
			});
		}

		/// <summary>
		/// 取下装备
		/// </summary>
		/// <param name="_roleUid">取下装备的武将uid</param>
		/// <param name="_equipUid">要卸下的装备uid</param>
		public void OffEquip(string roleUid, string equipUid, CallBack callback)
		{
			RoleData role = GetItemDataByUid(ItemBagType.card, roleUid) as RoleData;
			if (role == null)
			{
				Log.Error("未找到目标英雄数据:" + roleUid);
				return;
			}
			// The equip is looked up on the hero, not in the bag, since worn gear is not held in
			// the equipment bag.
			ItemData equip = role.FindEquipment(long.Parse(equipUid));
			if (equip == null)
			{
				Log.Error("未找到卸载装备数据:" + equipUid);
                return;
			}
			// The server request names the equip part rather than the equip uid.
			GameNetBase.getNet<HeroNet>().OffEquipment(roleUid, equip.GetBaseData<EquipConfig>().equipPart, () =>
			{
				(equip as EquipData).state = 0;
				// Inside the callback the equip leaves the hero and then joins the bag, so it is
				// never held in both places.
				role.RemoveEquipment(long.Parse(equipUid));
				AddItemData(equip);
				callback?.Invoke();
			});
		}

        /// <summary>
        /// 获取大于某一强化等级的装备列表
        /// </summary>
        /// <param name="strength"></param>
        /// <returns></returns>
        public List<EquipData> GetEquipDataBeyondByStrength(int strength)
		{
			List<EquipData> rdList = new List<EquipData>();
			Bag bag = GetBag(ItemBagType.equipment);
			List<ItemData> list = bag.GetAllList;
			for (int i = 0; i < list.Count; i++)
			{
				EquipData rd = list[i] as EquipData;
                // The null-conditional makes a non-EquipData entry compare as false, so it is
                // skipped rather than throwing.
                if (rd?.intersify >= strength)
                {
                    rdList.Add(rd);
                }
            }
           
            // Worn gear at or above the level is appended after the bag's own equips.
            rdList.AddRange(GetRolesHasEquipmentStrenthBy(strength));
            return rdList;
        }

		/// <summary>
		/// 获取所有的装备
		/// </summary>
		/// <returns></returns>
		public List<EquipData> GetAllEquipData()
		{
			List<EquipData> edList = new List<EquipData>();
			Bag bag = GetBag(ItemBagType.equipment);
			// Covers only the equipment bag; gear worn by heroes is not included.
			List<ItemData> list = bag.GetAllList;
			for (int i = 0; i < list.Count; i++)
			{
				EquipData rd = list[i] as EquipData;
				edList.Add(rd);
			}
			
			return edList;
		}

        /// <summary>
        /// 检查是否可以为所有背包添加道具
        /// </summary>
        /// <param name="itemDatas"></param>
        /// <returns></returns>
        public bool CanBagAddItems(List<ItemData> itemList)
		{
			// Counts are summed per bag type, so several items bound for one bag are judged
			// together.
			Dictionary<ItemBagType, int> dict = new Dictionary<ItemBagType, int>();
			for (int i = 0; i < itemList.Count; i++)
			{
				ItemData itemData = itemList[i];
				if (!itemData.IsResType)
				{
					if (!dict.ContainsKey(itemData.GetBagType))
					{
						dict.Add(itemData.GetBagType, 0);
					}
					// Compares the running total with GetNullSize after each item, e.g. counts 3
					// and 4 for a bag with 5 free give 7 > 5 and false.
					dict[itemData.GetBagType] += itemData.count;

					var nums = GetBag(itemData.GetBagType).GetNullSize();
					if (dict[itemData.GetBagType] > nums)
					{
						return false;
					}
				}
			}
			return true;
		}

        /// <summary>
		/// 是否能合成
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool CanCompound(ItemData item, bool needNotice = false)
        {
            // Only items whose IsPart is set can ever combine.
            if (!item.IsPart)
                return false;

            // The compound config is keyed by the item's roleId, not by its own id.
            CompoundConfig compoundCon = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(item.baseData.roleId);
            bool canCompound = false;
            if (compoundCon != null)
            {
                // The count check, and any notice it shows, runs before isShow is read, so a
                // hidden recipe can still show a notice and yet return false.
                canCompound = Inst.CheckItemCountEnough(compoundCon.CostPropArray, needNotice);
                if (compoundCon.isShow == 0)
                {
                    canCompound = false;
                }
            }
            return canCompound;
        }

        /// <summary>
        /// 是否 为 碎片背包
        /// </summary>
        /// <param name="bagtype"></param>
        /// <returns></returns>
        public bool IsPartBag( ItemBagType bagtype ){
            return bagtype == ItemBagType.part;
        }

		/// <summary>
		/// 是否 有 可合成
		/// </summary>
		/// <param name="bagtype"></param>
		/// <param name="childType"></param>
		/// <returns></returns>
		public bool HasCanCompound(ItemBagType bagtype, ItemChildType childType, params object[] args)
		{
			// Only the part bag is searched; any other bag type returns false at once.
			if (!IsPartBag (bagtype))
				return false;
			List<ItemData> pDatas = Inst.GetBag(bagtype).GetItemListWithChildType(childType);
            var allRole = GetRoleData();
            for (int i = 0; i < pDatas.Count; i++)
            {
                var item = pDatas[i];

				//处于出战列表时需要登录那个角色存在再计算
				if (args.Length > 0 && childType == ItemChildType.card_part)
				{
					// A fragment with roleId 0 is logged and skipped.
					if (item.baseData.roleId == 0)
					{
						Log.Error("错误碎片配置:" + item.baseData.id);
						continue;
					}

					// Fragments of heroes the player already owns are skipped, so only missing
					// heroes count.
					var cf = allRole.Find(r => { return r.sid.Equals(item.baseData.roleId); });
					if (cf != null)
						continue;

					RoleConfig _RoleConfig = null;
					if(!ConfigManager.Instance.IsExistConfigFromDic<RoleConfig>(item.baseData.roleId))
					{
						continue;
					}
					_RoleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(item.baseData.roleId);
					// args[0] must be a SoldierType; None keeps every hero and any other value
					// keeps only that commander type.
					if (!SoldierExcludeOrder(_RoleConfig , (SoldierType)args[0]))
					{
						continue;
					}
				}

				// Uses the item's own CompoundConfig rather than the roleId lookup in CanCompound.
				CompoundConfig compoundCon = item.CompoundConfig;
                if (compoundCon != null)
                {
                    // Returns on the first fragment whose cost is met and whose recipe has isShow
                    // equal to 1.
                    if (CheckItemCountEnough(compoundCon.CostPropArray)  && compoundCon.isShow == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		/// <summary>
		/// 不包括当前兵种
		/// </summary>
		/// <param name="config"></param>
		/// <param name="soldierType"></param>
		/// <returns></returns>
		private bool SoldierExcludeOrder(RoleConfig config , SoldierType soldierType)
		{
			if (SoldierType.None == soldierType)
				return true;
			bool result = false;
			// Returns true when the hero's commanderType matches the given type.
			result = config.commanderType == (int)soldierType;
			return result;
		}
			
		/// <summary>
		/// 是否背包有加速道具(true代表有加速道具)
		/// </summary>
		/// <param name="_mUpgradeOrFucntion"></param>
		/// <param name="_BuildingSID"></param>
		public bool HasRelativeSpeedItem(BuildingSpeedOnType _mUpgradeOrFucntion, BuildingSID _BuildingSID)
		{
			List<ItemData> _list = GetItemListWithBagTypeAndChildType (ItemBagType.goods, ItemChildType.speed_item);
			// Tech research accepts items whose use result has an All or BuildingUpgrade queue
			// key.
			if (_mUpgradeOrFucntion == BuildingSpeedOnType.TechResearch)
			{
				for (int i = 0; i < _list.Count; i++) 
				{
					Dictionary<MSGQueueType, int> useResult = _list [i].GetQueueSpeedItemUseResult ();
					if (useResult.ContainsKey (MSGQueueType.All))
						return true;
					if (useResult.ContainsKey (MSGQueueType.BuildingUpgrade))
						return true;
				}
			}
			else if(_mUpgradeOrFucntion == BuildingSpeedOnType.BuildingFunction)
			{
				for (int i = 0; i < _list.Count; i++) 
				{
					Dictionary<MSGQueueType, int> useResult = _list [i].GetQueueSpeedItemUseResult ();
					// Casts the building sid straight to MSGQueueType, so the numeric values of
					// the two enums must line up.
					var Type = (MSGQueueType)_BuildingSID;
					if (useResult.ContainsKey (MSGQueueType.All))
						return true;
					if (useResult.ContainsKey (Type))
						return true;
				}
			}
			// Any other BuildingSpeedOnType value yields false without looking at the items.
			return false;
		}

        /// <summary>
        /// 英雄有更好的装备
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool CheckHeroHasBetterEquip(RoleData data)
        {
            // Each EquipList row holds the sid at index 0 and the intensify level at index 2.
            List<long[]> equipList = data.EquipList;
            List<EquipPart> eqp = new List<EquipPart>();
            for (int i = 0; i < equipList.Count; i++)
            {
                EquipConfig equConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(equipList[i][0]);
                eqp.Add((EquipPart)equConfig.equipPart);
                int lv = (int)equipList[i][2];
                // For a worn equip, only bag gear of the same part and of higher quality, or equal
                // quality with higher intensify, counts as better.
                if (CheckHasBetterEquip((EquipPart)equConfig.equipPart, data.Lv, equConfig.id, lv))
                    return true;
            }
            // Parts from weapon to shoe inclusive that hold nothing count as improvable if the bag
            // holds any equip of that part the hero can wear.
            for (int i = (int)EquipPart.weapon; i <= (int)EquipPart.shoe; i++)
            {
                EquipPart ep = (EquipPart)i;
                if (eqp.Contains(ep) == false)
                {
                    if (CheckHasBetterEquip((EquipPart)ep, data.Lv))
                        return true;
                }
            }
            return false;
        }

		/// <summary>
		/// 英雄是否有此类型的装备(不是只考虑身上含有还要看身上的装备是不是最好)
		/// </summary>
		/// <param name="data"></param>
		/// <param name="part"></param>
		/// <returns></returns>
		public bool CheckHeroHasEquipByEquipPart(RoleData data , EquipPart part)
		{
			List<long[]> equipList = data.EquipList;
			for (int i = 0; i < equipList.Count; i++)
			{
				EquipConfig equConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(equipList[i][0]);
				// Any worn equip in this part returns false without comparing it with the bag.
				if (equConfig.equipPart == (int)part)
				{
					return false;
				}
			}
			// With the part empty, any bag equip of that part within the hero's level counts.
			return CheckHasBetterEquip(part, data.Lv);
		}

        /// <summary>
        /// 对应指定的装备槽英雄是否有更好的装备(目前只用于宝箱的排序)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool CheckHeroHasBetterEquipInSpecPart(RoleData data ,EquipPart part)
        {
            List<long[]> equipList = data.EquipList;
			List<EquipPart> eqp = new List<EquipPart> ();
			for (int i = 0; i < equipList.Count; i++)
			{
				EquipConfig equConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(equipList[i][0]);
				eqp.Add((EquipPart)equConfig.equipPart);
				// When the part is worn, the result is decided by comparing it with the bag, and
				// the loop stops there.
				if (equConfig.equipPart == (int)part)
				{
					int lv = (int)equipList[i][2];
					if (CheckHasBetterEquip((EquipPart)equConfig.equipPart, data.Lv, equConfig.id, lv))
					{
						return true;
					}
					return false;
				}
			}

			// Each empty slot in the range leads to a check of part itself, so the result depends
			// only on whether some slot from weapon to shoe is empty.
			for (int i = (int)EquipPart.weapon; i <= (int)EquipPart.shoe; i++)
			{
				EquipPart ep = (EquipPart)i;
				if (eqp.Contains(ep) == false)
				{
					if (CheckHasBetterEquip(part, data.Lv))
						return true;
				}
			}
			return false;
        }

        /// <summary>
        /// 是否有比当前装备好的装备
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="sid"></param>
        /// <param name="lv"></param>
        /// <returns></returns>
        public bool CheckHasBetterEquip(EquipPart pos, int roleLv, long sid = 0, int lv = 0)
        {
            int quality = 0;
            // With sid 0 both the quality and the level stay 0, so any matching equip of quality
            // above 0, or of quality 0 with intensify above 0, counts as better.
            if (sid != 0)
            {
                EquipConfig data = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(sid);
                quality = data.quality;
            }

            List<EquipData> eqs = GetAllEquipData();
            for (int i = 0; i < eqs.Count; i++)
            {
                // Only bag equips of the same part whose limitLevel is at or below the hero's
                // level qualify.
                if (eqs[i].baseConfig.equipPart == (int)pos && eqs[i].baseConfig.limitLevel <= roleLv)
                {
                    // Quality wins first and intensify breaks ties, e.g. worn quality 3 level 5
                    // against bag quality 3 level 6 gives true, while bag quality 2 level 10 gives
                    // false.
                    if (eqs[i].baseConfig.quality > quality || eqs[i].baseConfig.quality == quality && eqs[i].intersify > lv)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 根据道具的id判断 配置类型 是否一样
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="ItemBagType"></param>
        /// <returns></returns>
        public bool IsSameTypeForSid(long sid, ItemBagType ItemBagType)
		{
			// A null template means the sid is unknown, so it matches no bag type.
			ItemData itemData = ItemData.GetNewItemData(sid);
			if (itemData == null)
				return false;
			return itemData.GetBagType == ItemBagType;
		}

        /// <summary>
        /// 通过子分类获取配置物品id列表
        /// </summary>
        /// <param name="childType"></param>
        /// <returns></returns>
        public static List<ItemConfig> GetItemConfigListByChildType(params ItemChildType[] childType)
        {
            List<ItemConfig> itemConfigList = new List<ItemConfig>();
            ItemConfig itemConfig = null;
            // Scans every ItemConfig in the order the config manager returns its sids.
            var sidArr = ConfigManager.Instance.GetConfigSidDic<ItemConfig>();
            for (int i = 0; i < sidArr.Length; i++)
            {
                itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(sidArr[i]);
                for (int j = 0; j < childType.Length; j++)
                {
                    if (itemConfig.childType.Equals(childType[j].GetHashCode()))
                    {
                        itemConfigList.Add(itemConfig);
                        // The break keeps a config from being added twice when it matches several
                        // of the requested types.
                        break;
                    }
                }
            }
            return itemConfigList;
        }

        /// <summary>
        /// 通过子分类获取配置物品
        /// </summary>
        /// <param name="childType"></param>
        /// <returns></returns>
        public static ItemConfig GetItemConfigByChildType(ItemChildType childType)
        {
            var itemCfgLst = GetItemConfigListByChildType(childType);
            if (itemCfgLst.Count == 0)
            {
                Log.Warning("未找到指定分类道具:" + childType.ToString() + "_" + childType.GetHashCode());
                return null;
            }
            // The first match in config order is returned; with no match a warning is logged and
            // null comes back.
            return itemCfgLst[0];
        }


		private static AwardData ParseErlToAwardData(ErlArray _array)
		{
			AwardData awardData = new AwardData();
            // Field 0 is the award type string, which decides how the remaining fields are read.
            awardData.type = _array.Value[0].GetValueString();
			ObjectType objType = GameUtils.GetTypeWithAwardType(awardData.type);
			if (objType == ObjectType.Resource)
            {
                awardData.sid = GameUtils.GetResourceSid(awardData.type);
                int count = 0;
                // For Res_Rmb, fields 1 and 2 add up to the gained amount and fields 3 and 4 add
                // up to the new total; every other resource uses field 1 for the amount and field
                // 2 for the total.
                if (awardData.sid == (int)ResType.Res_Rmb)
                {
                    awardData.num += StringUtils.Str2Int(_array.Value[1].GetValueString());
                    awardData.num += StringUtils.Str2Int(_array.Value[2].GetValueString());
                    count += StringUtils.Str2Int(_array.Value[3].GetValueString());
                    count += StringUtils.Str2Int(_array.Value[4].GetValueString());
                }
                else
                {
                    awardData.num = StringUtils.Str2Int(_array.Value[1].GetValueString());
                    count = StringUtils.Str2Int(_array.Value[2].GetValueString());
                }

                // Parsing has side effects. The gained amount is added (and announced) and then the
                // total is overwritten with the server count, so the server total is what remains.
                PlayerModel.Inst.AddCoinResource((ResType)awardData.sid, awardData.num);
                PlayerModel.Inst.SyncCoinCount((ResType)awardData.sid, count);
            }
            else if (objType == ObjectType.Prop)
            {
                ItemBagType itemBagType = GameUtils.GetItemBagType(awardData.type);

                // Stackable goods, parts and materials carry a sid in field 1 and a count in field
                // 2.
                if (itemBagType == ItemBagType.goods || itemBagType == ItemBagType.part || itemBagType == ItemBagType.material)
                {
                    awardData.sid = long.Parse(_array.Value[1].GetValueString());
                    awardData.num = StringUtils.Str2Int(_array.Value[2].GetValueString());
                }
                else
                {
                    //当前物品必须是单件
                    ErlArray list = (ErlArray)_array.Value[1];
                    // Other props carry a list of {sid, uid} entries in field 1, each being a
                    // single piece.
                    for (int i = 0; i < list.Value.Length; i++)
                    {
                        ErlArray _item = (ErlArray)list.Value[i];
                        var _itemAwardData = awardData;
                        _itemAwardData.type = awardData.type;
                        _itemAwardData.sid = long.Parse(_item.Value[0].GetValueString());
                        _itemAwardData.num = 1;
                        _itemAwardData.uid = _item.Value[1].GetValueString();
                    }
                }
            }
            else if(objType == ObjectType.Month_card)
            {
                awardData.sid = StringUtils.Str2Long(_array.Value[1].GetValueString());
                awardData.num = StringUtils.Str2Int(_array.Value[2].GetValueString());
                string month_card_info = _array.Value[3].GetValueString();
                // Month-card awards pass field 3 to RechargeModel as that card's state.
                RechargeModel.Instance.UpdateMonthCardState(awardData.sid.ToString(), month_card_info);
            }else if(objType == ObjectType.TownExp)
            {
                awardData.sid = 90801;
                awardData.num = StringUtils.Str2Int(_array.Value[1].GetValueString());
                int lv = StringUtils.Str2Int(_array.Value[2].GetValueString());
                long TownId = StringUtils.Str2Long(_array.Value[3].GetValueString());
                // The town id read from field 3 must already be in TownDataS, or the indexer
                // throws.
                MapTownModel.Instance.TownDataS[TownId].Exp = lv;
            }
			else if(objType == ObjectType.MagicCrystal)
			{
				awardData.sid = long.Parse(_array.Value[1].GetValueString());
				awardData.num = 1;
				// A crystal sid of 0 is kept in the award but not registered with CrystalManager.
				if(awardData.sid != 0)CrystalManager.Instance.AddCrystalInfo (awardData.sid);
			}
            return awardData;
		}

		/// <summary>
		/// Returns the items without adding them to any bag, though parsing still applies each
		/// resource and other side effect.
		/// </summary>
		public static List<ItemData> ParseErlToItemDataList(ErlArray erl)
		{
			List<ItemData> dataList = new List<ItemData>();
			int count = erl.Value.Length;
			for (int i = 0; i < count; i++)
			{
				ErlArray _erlArray = (ErlArray)erl.Value[i];
				// Empty entries are skipped before parsing, so they neither produce an award nor
				// trigger side effects.
				if (!_erlArray.Value.Length.Equals(KConst.INT_ZERO))
				{
					AwardData awardData = BagManager.ParseErlToAwardData(_erlArray);
					ObjectType objType = GameUtils.GetTypeWithAwardType(awardData.type);
					if (objType == ObjectType.Prop)
					{
						ItemBagType itemBagType = GameUtils.GetItemBagType(awardData.type);
						if (itemBagType == ItemBagType.goods || itemBagType == ItemBagType.part || itemBagType == ItemBagType.material)
						{
							// Awards flagged IsMailGet produce no item and no OnPropUpdate event.
							if (!awardData.IsMailGet)
							{
								// Stackable types build an item from sid and count; the branch
								// below also passes the uid for single-piece items.
								var _itemData = ItemData.GetNewItemData(awardData.sid, count: awardData.num);
								_itemData.IsNew = true;
								dataList.Add(_itemData);
								// OnPropUpdate carries the amount first and then the sid.
								AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnPropUpdate, awardData.num, awardData.sid);
							}
						}
						else
						{
							if (!awardData.IsMailGet)
							{
								var _itemData = ItemData.GetNewItemData(awardData.sid, awardData.uid, awardData.num);
								_itemData.IsNew = true;
								dataList.Add(_itemData);
								AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnPropUpdate, awardData.num, awardData.sid);
							}
						}

					}
				}
			}
            return dataList;
		}

		/// <summary>
		/// Does the same parsing as ParseErlToItemDataList but also puts the items in the bags and
		/// returns every award.
		/// </summary>
		public static List<AwardData> ParseErlToAwardDataList(ErlArray erl)
		{
			List<AwardData> dataList = new List<AwardData>();
			List<ItemData> _itemList = new List<ItemData>();
			int count = erl.Value.Length;
			for (int i = 0; i < count; i++)
			{
				ErlArray _erlArray = (ErlArray)erl.Value[i];
				if (!_erlArray.Value.Length.Equals(KConst.INT_ZERO))
				{
					AwardData awardData = BagManager.ParseErlToAwardData(_erlArray);
					ObjectType objType = GameUtils.GetTypeWithAwardType(awardData.type);
					if (objType == ObjectType.Prop)
					{
						ItemBagType itemBagType = GameUtils.GetItemBagType(awardData.type);
						if (itemBagType == ItemBagType.goods || itemBagType == ItemBagType.part || itemBagType == ItemBagType.material)
						{
							if (!awardData.IsMailGet)
							{
								var _itemData = ItemData.GetNewItemData(awardData.sid, count: awardData.num);
								_itemData.IsNew = true;
								_itemList.Add(_itemData);
								AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnPropUpdate, awardData.num, awardData.sid);
							}
						}
						else
						{
							if (!awardData.IsMailGet)
							{
								var _itemData = ItemData.GetNewItemData(awardData.sid, awardData.uid, awardData.num);
								_itemData.IsNew = true;
								_itemList.Add(_itemData);
								AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnPropUpdate, awardData.num, awardData.sid);
							}
						}

					}
					// Every parsed award is returned, including resources, mail awards and other
					// non-prop types.
					dataList.Add(awardData);
				}
			}

            // The items are added in one batch marked new, so each bag is sorted and the list
            // event raised once for the whole reward.
            Inst.AddItemData(_itemList, true);

            return dataList;
		}

		//单例
		private static BagManager _inst;
		public static BagManager Inst
		{
			get
			{
				// Built on first access, so the constructor and its handler registration run then
				// rather than at startup.
				if (_inst == null)
				{
					_inst = new BagManager();
				}
				return _inst;
			}
		}
	}
}
