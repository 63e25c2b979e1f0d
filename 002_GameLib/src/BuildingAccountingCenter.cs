/*
 * Prices a building's upgrade or dismantle speed-up in gold ingots and deducts that gold and the
 * upgrade resources. GetUpgradeNeedGoldIngot covers two cases. For a queue that is already
 * running, it converts the queue's remaining time. Before an upgrade starts, it converts the
 * buffed upgrade time plus the resources the player is short of. DeductGoldIngot charges that
 * price. For an upgrade that has not started yet, it then takes the resources through
 * DeductUpgradeResourceCost. The price is computed first, while the bag still holds the resources,
 * so the shortfall is measured against what the player owns before anything is removed.
 */
using System.Collections.Generic;
using HonorCore.XLua;

namespace GameLib
{
    [CSLuaType]
    public class BuildingAccountingCenter
    {
        /// <summary>
        /// Charges gold (Res_Rmb) for finishing or skipping the given queue. When an upgrade is
        /// bought before it has started, the gold also covers the missing resources.
        /// DeductUpgradeResourceCost is then called with deDuctEnough true, so it removes only what
        /// the player actually holds.
        /// </summary>
        public static void DeductGoldIngot(long _BuildingSID, bool _IsInUpgrade, MSGQueueType queueType)
        {
            PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, GetUpgradeNeedGoldIngot(_BuildingSID, _IsInUpgrade, queueType));
            if (!_IsInUpgrade && queueType == MSGQueueType.BuildingUpgrade)
                DeductUpgradeResourceCost(_BuildingSID, true);
        }

        /// <summary>
        /// Returns 0 when the queue type matches no branch, or when a running queue has no time
        /// left after the VIP free time is subtracted.
        /// </summary>
        public static int GetUpgradeNeedGoldIngot(long _BuildingSID, bool _IsInUpgrade, MSGQueueType queueType)
        {
            int time = 0;
            int result = 0;
            if (_IsInUpgrade)
            {
                // Looks up the running queue of the requested type for this building. If none is
                // found, time stays 0 and the price is 0.
                MSGQueueItemData upgradeQeuque = MSGQuequeManager.Inst.GetMSGQueue(_BuildingSID, new List<MSGQueueType>() { queueType });
                if (upgradeQeuque != null)
                {
                    time = upgradeQeuque.LeftTime;
                    if (upgradeQeuque.QueueType == MSGQueueType.BuildingUpgrade)
                    {
                        // Only upgrade queues get the VIP free speed-up time deducted. A dismantle
                        // queue is priced on its full remaining time.
                        time -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
                    }
                }
                result = time <= 0 ? 0 : GameUtils.GetTimeAndResChangeRmb(time, null);
            }
            else
            {
                BuildingItemData _Building = BuildingManager.Inst.GetMatchBuildingModel(_BuildingSID);
                if (queueType == MSGQueueType.BuildingUpgrade)
                {
                    // Buffed upgrade time minus the VIP free time. Anything at or below 0 is
                    // clamped to 0 when the price is computed.
                    time = _Building.GetUpgradeTimeAfterBuff() - MSGQuequeManager.Inst.VipCanFreeSpeedTime;
                    // Collects the missing amount of each resource the player cannot afford, so
                    // gold can be charged for the shortfall as well as the time.
                    List<ItemData> noEnoughResources = new List<ItemData>();
                    long[][] costResources = _Building.GetUpgradeResourceCost();
                    if (costResources != null)
                    {
                        for (int i = 0; i < costResources.GetLength(0); i++)
                        {
                            long eletStr = costResources[i][0];
                            int cost = (int)costResources[i][1];
                            if (costResources[i].Length > 1)
                            {
                                if (GameUtils.IdInEnum<ResType>((int)eletStr))
                                {
                                    if (!PlayerModel.Inst.CheckCoinEnough((ResType)eletStr, cost, false, ""))
                                    {
                                        // Shortfall is the configured cost minus what is in the
                                        // bag. For example, cost 500 with 320 held adds an item of
                                        // 180.
                                        cost -= BagManager.Inst.GetItemDataCountBySid(eletStr);
                                        noEnoughResources.Add(ItemData.GetNewItemData(eletStr, null, cost));
                                    }
                                }
                            }
                        }
                    }

                    // A single conversion turns the remaining time and the missing resources into
                    // one gold price.
                    result = GameUtils.GetTimeAndResChangeRmb(time <= 0 ? 0 : time, noEnoughResources);
                }
                else if (queueType == MSGQueueType.BuildingDismantle)
                {
                    // Dismantle is priced on the dismantle time left, which
                    // GetDismantleTimeAfterBuff already reduces by the time already spent in the
                    // queue.
                    result = GameUtils.GetTimeAndResChangeRmb(_Building.GetDismantleTimeAfterBuff(), null);
                }
            }

            return result;
        }
        /// <summary>
        /// Removes a building's upgrade cost from the bag. Rows are [item id, amount]. With
        /// deDuctEnough, any resource the player cannot fully afford has its amount lowered to the
        /// bag count, so only what is held is taken; the gold charged in DeductGoldIngot covers the
        /// rest.
        /// </summary>
        public static void DeductUpgradeResourceCost(long _BuildingSID, bool deDuctEnough=false)
        {
            BuildingItemData _Building = BuildingManager.Inst.GetMatchBuildingModel(_BuildingSID);
            long[][] costResources = _Building.GetUpgradeResourceCost();
            if (deDuctEnough && costResources != null)
            {
                for (int i = 0; i < costResources.GetLength(0); i++)
                {
                    long eletStr = costResources[i][0];
                    int cost = (int)costResources[i][1];
                    if (costResources[i].Length > 1)
                    {
                        if (GameUtils.IdInEnum<ResType>((int)eletStr))
                        {
                            if (!PlayerModel.Inst.CheckCoinEnough((ResType)eletStr, cost, false, ""))
                            {
                                // Writes the held amount into the cost table itself, which is then
                                // passed to RemoveItemDataForConfig.
                                costResources[i][1] = BagManager.Inst.GetItemDataCountBySid(eletStr);
                            }
                        }
                    }
                }
            }

            BagManager.Inst.RemoveItemDataForConfig(costResources, 1);
        }

        public static void ReturnUpgradeResourceCost(long _BuildingSID)
        {
        }
    }
}
