/*
 * Turns server resource lists, which are arrays of small tuples, into ItemData objects and then
 * into AwardData through GetAwardManager. RefreshResource also pushes each parsed item into
 * BagManager and records a second number in UseUpNum, while ParseAward only builds the award list
 * and stores that number in count instead. Both pick the tuple layout by field count using the
 * same three-way branch.
 */
using System.Collections.Generic;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class ResourceUtils
    {
        /// <summary>
        /// 通过7001消息刷新资源
        /// </summary>
        /// <param name="array"></param>
        public static List<AwardData> RefreshResource(ErlArray array)
        {
            // A null or empty input returns a new empty list before any tuple is read.
            if (null == array || array.Value.Length < 1)
            {
                return new List<AwardData>();
            }
            ItemData data = null;
            ErlArray entry = null;

            List<ItemData> listItems = new List<ItemData>();
            for (int i = 0; i < array.Value.Length; i++)
            {
                // Each element must be an ErlArray; any other element gives null here and the
                // Length check then throws NullReferenceException.
                entry = array.Value[i] as ErlArray;

                if (entry.Value.Length > 4)
                {
                    // The count comes from the last field or fields and UseUpNum from the earlier
                    // ones. GetNewItemData can return null, and in that case UseUpNum
                    // is not set and the entry is skipped by the null check below.
                    data = ItemData.GetNewItemData(GameUtils.GetResourceSid(entry.Value[0].GetValueString()), "",
                        StringUtils.Str2Int(entry.Value[3].GetValueString()) + StringUtils.Str2Int(entry.Value[4].GetValueString()));
                    if (null != data) data.UseUpNum = StringUtils.Str2Int(entry.Value[1].GetValueString()) + StringUtils.Str2Int(entry.Value[2].GetValueString());
                }
                else if(entry.Value.Length > 3)//{_item,100030000,0,1}
                {
                    // Four-field layout: element 1 is the numeric sid, element 3 the count and
                    // element 2 UseUpNum; for {_item,100030000,0,1} that gives sid 100030000,
                    // count 1 and UseUpNum 0.
                    data = ItemData.GetNewItemData(StringUtils.Str2Long(entry.Value[1].GetValueString()), "",
                        StringUtils.Str2Int(entry.Value[3].GetValueString()));
                    if (null != data) data.UseUpNum = StringUtils.Str2Int(entry.Value[2].GetValueString());
                }
                else
                {
                    // Three-field or shorter layout: element 0 is a resource name turned into a
                    // sid, element 2 the count and element 1 UseUpNum; an entry with fewer than
                    // three fields throws IndexOutOfRangeException.
                    data = ItemData.GetNewItemData(GameUtils.GetResourceSid(entry.Value[0].GetValueString()), "",
                        StringUtils.Str2Int(entry.Value[2].GetValueString()));
                    if (null != data) data.UseUpNum = StringUtils.Str2Int(entry.Value[1].GetValueString());
                }

                if (null != data)
                {
                    // Every refreshed item is marked not new before BagManager takes it, so a
                    // refresh never sets the new flag.
                    data.IsNew = false;
                    BagManager.Inst.RefreshItemData(data);
                    listItems.Add(data);
                }
            }
            // Unknown sids were skipped, so the award list can be shorter than the input array.
            return GetAwardManager.Instance.ItemListToAwardList(listItems);
        }

        /// <summary>
        /// 通过7033解析奖励资源列表
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static List<AwardData> ParseAward(ErlArray array)
        {
            // Uses the same layouts as RefreshResource but never touches BagManager; whatever
            // RefreshResource stores in UseUpNum ends up in count here.
            List<AwardData> listItems = new List<AwardData>();
            if (null == array || array.Value.Length < 1)
            {
                return listItems;
            }
            ItemData data = null;
            ErlArray entry = null;

            List<ItemData> ItemDatas = new List<ItemData>();
            for (int i = 0; i < array.Value.Length; i++)
            {
                entry = array.Value[i] as ErlArray;

                if (entry.Value.Length > 4)
                {
                    data = ItemData.GetNewItemData(GameUtils.GetResourceSid(entry.Value[0].GetValueString()), "",
                        StringUtils.Str2Int(entry.Value[3].GetValueString()) + StringUtils.Str2Int(entry.Value[4].GetValueString()));
                    // This overwrites the count passed to GetNewItemData: for five fields the
                    // final count is element 1 plus element 2, and elements 3 and 4 are replaced.
                    if (null != data) data.count = StringUtils.Str2Int(entry.Value[1].GetValueString()) + StringUtils.Str2Int(entry.Value[2].GetValueString());
                }
                else if (entry.Value.Length > 3)//{_item,100030000,0,1}
                {
                    data = ItemData.GetNewItemData(StringUtils.Str2Long(entry.Value[1].GetValueString()), "",
                        StringUtils.Str2Int(entry.Value[3].GetValueString()));
                    // For {_item,100030000,0,1} the item is first built with count 1 and then left
                    // with count 0 from element 2.
                    if (null != data) data.count = StringUtils.Str2Int(entry.Value[2].GetValueString());
                }
                else
                {
                    data = ItemData.GetNewItemData(GameUtils.GetResourceSid(entry.Value[0].GetValueString()), "",
                        StringUtils.Str2Int(entry.Value[2].GetValueString()));
                    if (null != data) data.count = StringUtils.Str2Int(entry.Value[1].GetValueString());
                }

                // Entries whose sid matches no config table give null and are left out of the
                // awards.
                if (null != data)
                {
                    ItemDatas.Add(data);
                }
            }
            return GetAwardManager.Instance.ItemListToAwardList(ItemDatas);
        }
    }
}
