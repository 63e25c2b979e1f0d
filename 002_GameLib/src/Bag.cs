/*
 * Keeps items in a plain list limited by a slot capacity, where each list entry uses one slot
 * whatever its count. Stackable items (baseData.canDuiDie) share an entry whose count grows. Other
 * items are matched by uid and sid and each keep their own entry. AddItemData merges into an
 * existing stack or checks room through CheckAdd. RefreshItemData overwrites or removes an entry
 * from an incoming count, and the RemoveItemData overloads subtract counts in list order. Lookups
 * by sid, uid, child type and quality read the same list and skip null entries.
 */
using HonorCore;
using System;
using System.Collections.Generic;

namespace GameLib {
    /// <summary>
    /// 表示一个物品快捷栏
    /// 之后的容器可能继续会有任务容器，装备容器等，那么可以一并纳入本处处理
    /// </summary>
    public class Bag {
        private List<ItemData> list; //保存物品
        private int _capacity;
        private ItemBagType _bagType;

        /// <summary>
        /// Returns the live list, so changes a caller makes show up in the bag directly.
        /// </summary>
        public List<ItemData> GetAllList {
            get {
                return list;
            }
        }

        public Bag(ItemBagType bagType, int capacity) {
            list = new List<ItemData>();
            this._capacity = capacity;
            _bagType = bagType;
        }

        public int GetBagSize() {
            return list.Count;
        }

        /// <summary>
        /// 获取背包空余数
        /// </summary>
        /// <returns></returns>
        public int GetNullSize() {
            // Counts entries, not item units: with capacity 20 and 18 entries the result is 2,
            // however large the stacks are.
            int nullSize = _capacity - list.Count;
            return nullSize;
        }

        // 刷新物品数据
        public void RefreshItemData(ItemData data) {
            // The incoming item's own canDuiDie picks the match rule: stackables match on sid
            // alone, other items on uid and sid. Only the first match is touched. A count above 0
            // overwrites the stored count, and 0 or less removes the entry.
            for (int i = 0; i < list.Count; i++) {
                if (list[i] != null) {
                    if (data.baseData.canDuiDie) {
                        //可堆叠物品，根据sid判断同一个物品
                        if (list[i].sid == data.sid) {
                            if (data.count > 0) {
                                list[i].count = data.count;
                            }
                            else {
                                list.RemoveAt(i);
                            }
                            return;
                        }
                    }
                    else {
                        if (list[i].uid == data.uid && list[i].sid == data.sid) {
                            if (data.count > 0) {
                                list[i].count = data.count;
                            }
                            else {
                                list.RemoveAt(i);
                            }

                            return;
                        }
                    }

                }
            }
            // With no match, a positive count is added as a new entry flagged IsNew; a zero count
            // with no match does nothing.
            if (data.count > 0) {
                AddItemData(data, true, true);
            }
        }

        public void RemoveItemData(ItemData data, bool isEvent) {
            // Removes the item's whole count.
            RemoveItemData(data, data.count, isEvent);
        }

        public void RemoveItemData(ItemData SGItemData, int count, bool isEvent = true) {
            // For stackables, remaining is used up across entries with the same sid from the
            // front. With stacks of 5 and 4 and a count of 7, the 5-stack is removed (remaining 2)
            // and the 4-stack drops to 2.
            int remaining = count;
            for (int i = 0; i < list.Count; i++) {
                if (count <= 0) {
                    break;
                }
                if (list[i] != null) {
                    if (SGItemData.baseData.canDuiDie == true //可叠加物品
                        ) {
                        if (list[i].sid == SGItemData.sid) {
                            if (list[i].count > remaining) {
                                list[i].count = list[i].count - remaining;
                                break;
                            }
                            else {
                                remaining -= list[i].count;
                                // Step back after removing so the next element is still visited.
                                list.Remove(list[i]);
                                i--;
                            }
                        }
                    }
                    else {
                        // Each matching non-stackable entry counts as one unit of remaining.
                        if (SGItemData.uid == list[i].uid && SGItemData.sid == list[i].sid) {
                            if (remaining <= 0) {
                                break;
                            }
                            list.Remove(list[i]);
                            remaining--;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 根据uid移除一件物品
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public ItemData RemoveItemDataByUid(string uid, bool isEvent) {
            // Uid "0" never matches and returns null with nothing removed.
            if (uid == "0") {
                return null;
            }
            List<ItemBagType> bagTypteList = new List<ItemBagType>();

            for (int i = 0; i < list.Count; i++) {
                if (list[i] != null && list[i].uid == uid) {
                    ItemData data = list[i];
                    // The event carries a one-element list with the removed item's bag type. It is
                    // sent only after a match has been removed.
                    bagTypteList.Add(data.GetBagType);
                    // Removal goes through the count-based overload, so for a stackable it
                    // subtracts by sid from the front of the list, not only from this entry.
                    RemoveItemData(data, data.count, isEvent);

                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnBagItemDelOutBagList, bagTypteList);

                    return data;
                }
            }
            return null;
        }

        public void AddItemData(ItemData item, bool isNew = false, bool isJudgeDuiDie = true) {
            if (item == null) {
                return;
            }

            // Merges into the first entry with the same baseData.id, adding counts without any
            // capacity check. IsNew can be set to true here but is never cleared.
            if (item.baseData.canDuiDie && isJudgeDuiDie) {
                ItemData data = list.Find((ItemData o) => {
                    if (o != null && o.baseData.id == item.baseData.id) {
                        return true;
                    }
                    return false;
                });
                if (data != null) {
                    data.count += item.count;
                    if (isNew) {
                        data.IsNew = isNew;
                    }
                    return;
                }

            }
            // Otherwise a free slot is needed; when the bag is full the item is only logged and is
            // not stored.
            bool bres = CheckAdd(item, isJudgeDuiDie);
            if (bres) {
                list.Add(item);
                return;
            }
            else {
                Log.Warning("bag is full:" + item.name + _bagType);
            }
        }

        public ItemData GetItemByIndex(int index) {
            // An out-of-range index gives null instead of throwing.
            if (index < 0 || index >= list.Count) {
                return null;
            }
            return list[index];
        }
        /// <summary>
        /// 通过sid找到index
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public List<int> GetIndexsBySid(long sid) {
            List<int> indexes = new List<int>();

            for (int i = 0; i < list.Count; i++) {
                if (list[i] != null && list[i].sid == sid) {
                    indexes.Add(i);
                }
            }
            return indexes;
        }
        /// <summary>
        /// 通过UID找到物品
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public ItemData GetItemDataByUid(string uid) {

            return list.Find((ItemData o) => {
                return o != null && o.uid == uid;
            });
        }

        public List<ItemData> GetItemListWithChildType(params ItemChildType[] childType) {
            // Matches any of the given child types; passing none gives an empty list.
            var list = new List<ItemData>();

            list = GetAllList.FindAll((ItemData item) => {
                if (item == null) {
                    return false;
                }
                for (int i = 0; i < childType.Length; i++) {
                    if (item.baseData.childType == (int)childType[i]) {
                        return true;
                    }
                }
                return false;
            });

            return list;
        }

        /// <summary>
        /// 获取指定品质的物品
        /// </summary>
        public List<ItemData> GetItemListWithQuality(ItemQuality Quality) {
            var list = new List<ItemData>();

            list = GetAllList.FindAll((ItemData item) => {
                if (item == null) {
                    return false;
                }
                if (item.baseData.quality == (int)Quality) {
                    return true;
                }

                return false;
            });

            return list;
        }


        public List<ItemData> GetItemDatasBySid(long sid) {
            List<ItemData> items = new List<ItemData>();
            List<int> indexes = GetIndexsBySid(sid);
            for (int i = 0; i < indexes.Count; i++) {
                items.Add(this.GetItemByIndex(indexes[i]));
            }
            return items;
        }
        /// <summary>
        /// 通过sid获取一个格子的物品数据
        /// </summary>
        public ItemData GetItemDataBySid(long sid) {
            // Returns the first matching entry in list order, or null.
            var list = GetItemDatasBySid(sid);
            if (list.Count <= 0) {
                return null;
            }
            else return list[0];
        }

        public int GetIndexByItemData(ItemData itemData) {
            // Returns -1 when the item is not in the list.
            return list.IndexOf(itemData);
        }

        /// <summary>
        /// 判断添加是否满足条件
        /// </summary>
        /// <param name="itemData"></param>
        /// <returns></returns>
        public bool CheckAdd(ItemData itemData, bool isJudgeDuiDie = true) {
            // An existing stack with the same sid accepts the item even when every slot is taken.
            if (itemData.baseData.canDuiDie && isJudgeDuiDie) {
                ItemData data = GetItemDataBySid(itemData.sid);
                if (data != null) {
                    return true;
                }
            }
            return GetNullSize() > 0;
        }

        public void ClearAllItemNewTag() {
            for (int i = 0; i < list.Count; i++) {
                list[i].IsNew = false;
            }
        }

        public void ItemSortById() {
            list.Sort((ItemData data1, ItemData data2) => {
                // Sorts ascending by base config id.
                return (int)(data1.baseData.id - data2.baseData.id);
            });
        }

        public void Clear() {
            list.Clear();
        }

    }
}
