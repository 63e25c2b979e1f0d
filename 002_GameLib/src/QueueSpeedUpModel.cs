/*
 * Lists the player's speed-up items that apply to a kind of building queue, with the largest
 * reduction first, and spends such items on a queue entry. GetAllSpeedUpItemData reads speed items
 * from the goods bag and keeps one entry per matching item. Both UseSpeedUpItem overloads send the
 * request first. Their callbacks then remove the spent items from the bag, rewrite the timing
 * fields of the passed queue entry in place and call onComplete.
 */
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
namespace GameLib
{
    public class QueueSpeedUpModel : ModelBase
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static QueueSpeedUpModel _instance;

        public static QueueSpeedUpModel Instance
        {
            get { return _instance ?? (_instance = new QueueSpeedUpModel()); }
        }


        /// <summary>
        /// 查找加速类型的道具
        /// </summary>
        public List<SpeedItemTypeData> GetAllSpeedUpItemData(BuildingSpeedOnType buildingSpeedOnType,
            MSGQueueType detailTypeIndex)
        {
            List<SpeedItemTypeData> itemList = new List<SpeedItemTypeData>();
            var AllItems = BagManager.Inst.GetItemListWithBagTypeAndChildType(ItemBagType.goods,
                ItemChildType.speed_item);
            for (int i = 0; i < AllItems.Count; i++)
            {
                // Maps each queue type the item can speed up to the value stored with it in
                // SpeedItemTypeData.
                var queueResult = AllItems[i].GetQueueSpeedItemUseResult();
                switch (buildingSpeedOnType)
                {
                    // Upgrade and dismantle queues both match items keyed BuildingUpgrade. An All
                    // entry is preferred over the specific one, so each item is added at most
                    // once.
                    case BuildingSpeedOnType.BuildingUpgrade:               
                    case BuildingSpeedOnType.BuildingDismantle:                
                        if (queueResult.ContainsKey(MSGQueueType.All))
                            itemList.Add(new SpeedItemTypeData(MSGQueueType.All, queueResult[MSGQueueType.All], AllItems[i]));
                        else
                        {
                            if (queueResult.ContainsKey(MSGQueueType.BuildingUpgrade))
                                itemList.Add(new SpeedItemTypeData(MSGQueueType.BuildingUpgrade, queueResult[MSGQueueType.BuildingUpgrade], AllItems[i]));
                        }
                        break;
                    // Function queues match on the caller's detailTypeIndex instead. Any other
                    // BuildingSpeedOnType adds nothing, so an empty list comes back.
                    case BuildingSpeedOnType.BuildingFunction:
                        if (queueResult.ContainsKey(MSGQueueType.All))
                            itemList.Add(new SpeedItemTypeData(MSGQueueType.All, queueResult[MSGQueueType.All], AllItems[i]));
                        else
                        {
                            if (queueResult.ContainsKey(detailTypeIndex))
                                itemList.Add(new SpeedItemTypeData(detailTypeIndex, queueResult[detailTypeIndex], AllItems[i]));
                        }
                        break;
                }
            }
            //从大到小排序
            itemList.Sort(ItemsSort);
            return itemList;
        }

        /// <summary>
        /// Orders by SpeedTime, largest first. On equal SpeedTime, a queue-specific item comes
        /// before an All item. For example, a is 3600 with All and b is 3600 with BuildingUpgrade:
        /// the result is 1, so b goes first. Other ties return 0, and List.Sort does not keep their
        /// order.
        /// </summary>
        public int ItemsSort(SpeedItemTypeData a, SpeedItemTypeData b)
        {
            var ret = 0;
            if (a.SpeedTime > b.SpeedTime)
            {
                ret = -1;
            }
            else if (a.SpeedTime < b.SpeedTime)
            {
                ret = 1;
            }
            else if (a.SpeedType == MSGQueueType.All && b.SpeedType != MSGQueueType.All)
            {
                ret = 1;
            }
            else if (a.SpeedType != MSGQueueType.All && b.SpeedType == MSGQueueType.All)
            {
                ret = -1;
            }
            return ret;
        }

        //使用道具
        public void UseSpeedUpItem(BuildingSpeedOnType speedUpType, long buildingSid, MSGQueueItemData queueItemData, long costItemSid, int costNum, CallBack<MSGQueueItemData, int> onComplete)
        {
            // Upgrade and dismantle requests send 1 as the building id rather than buildingSid.
            long useBuildingId = (speedUpType == BuildingSpeedOnType.BuildingUpgrade || speedUpType == BuildingSpeedOnType.BuildingDismantle)? 1 : buildingSid;
            GameNetBase.getNet<BuildingNet>().UseQueueSpeedItem(useBuildingId, queueItemData.SID, costItemSid, costNum,
                (ErlArray arr) =>
                {
                    // The reply holds the queue start time at index 0 and the remaining seconds at
                    // index 1.
                    int startTime = StringUtils.ToInt(arr.Value[0].GetValueString());
                    var leftTimer = StringUtils.ToInt(arr.Value[1].GetValueString());
                    // Items leave the bag only once the server has answered, so a failed request
                    // removes nothing here.
                    BagManager.Inst.RemoveItemData(costItemSid, costNum, true);
                    if (queueItemData.StartTime != startTime)
                    {
                        queueItemData.StartTime = startTime;
                    }
                    if (leftTimer > 0)
                    {
                        queueItemData.SpeedTo(leftTimer);
                        // Derived from the current second time. With StartTime 500, now 800 and
                        // NeedTime 1000, SpendTime is 300 and LeftTime is 700.
                        queueItemData.SpendTime = TimeKit.GetSecondTime() - queueItemData.StartTime;
                        queueItemData.LeftTime = queueItemData.NeedTime - queueItemData.SpendTime;
                        // Once the remaining time is within the VIP free threshold, the entry is
                        // flagged and the event carries its type, SID and Arg.
                        if (queueItemData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
                        {
                            queueItemData.HasDispatchVipGet = true;
                            Main.Inst.GlobalEvent.DispatchEvent(eName.ReachVipCanFreeSpeedTime, queueItemData.QueueType, queueItemData.SID, queueItemData.Arg);
                        }
                    }
                    else
                    {
                        // A remaining time of zero or less marks the entry done through NeedTime.
                        // LeftTime and SpendTime keep their old values.
                        queueItemData.NeedTime = 0;
                    }
                    if (onComplete != null)
                        onComplete(queueItemData, leftTimer);
                });
        }

        /// <summary>
        /// Used for town buildings on a map tile. The remaining time comes from refreshed building
        /// data instead of a network reply.
        /// </summary>
        public void UseSpeedUpItem(MapTileTownBuildingData curTileBuildingData, MSGQueueItemData queueItemData, long costItemSid, int costNum, CallBack<MSGQueueItemData, int> onComplete)
        {
            MapBuildingModel.Instance.TownBuildingOperateSpeedUp(
                    curTileBuildingData, (int)costItemSid, 1,
                    () =>
                    {
                        // Fetches the tile's building entry again by type and index, so the time
                        // read below comes from the entry the parent tile holds now.
                        curTileBuildingData = curTileBuildingData.ParenTileTownData.GetTileBuildingDataByIndex(curTileBuildingData.TownBuildingType, curTileBuildingData.BuildingIndex);
                        BagManager.Inst.RemoveItemData(costItemSid, costNum, true);
                        if (curTileBuildingData.BuildingStateNeedTime <= 0)
                        {
                            queueItemData.NeedTime = 0;
                        }
                        else
                        {
                            // Same recomputation as the queue overload, but it does not run the
                            // VIP threshold check.
                            queueItemData.SpeedTo(curTileBuildingData.BuildingStateNeedTime);
                            queueItemData.SpendTime = TimeKit.GetSecondTime() - queueItemData.StartTime;
                            queueItemData.LeftTime = queueItemData.NeedTime - queueItemData.SpendTime;
                        }
                        // Refreshes the town building panel before the caller is told, passing
                        // false.
                        AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel, false);
                        if (onComplete != null)
                            onComplete(queueItemData, curTileBuildingData.BuildingStateNeedTime);
                    });
        }
    }
}
