/*
 * Models a town's city-defence building, which produces defending units instead of being repaired.
 * Production is tracked from a server start time. The state, the units still to come and the time
 * left for the current unit are all derived from the current second, that start time, the per-unit
 * production time at the town's level and the clamped batch size. TownOwnNum and the level's
 * CityDefenceNumLimit set the free room, which bounds both the batch size and the maximum that
 * storage allows.
 */
using System.Collections.Generic;
using System.Linq;
using HonorCore.Time;
using UnityEngine;
using ConditionState = GameLib.MapBuildingModel.ConditionState;

namespace GameLib
{
    public class TileTownBuilding_CityDefenceData : MapTileTownBuildingData
    {
        public int ReadyProductNum = -1;    //玩家设置的待生产数量; -1说明当前城防处于发车等待中，无待产量
        /// <summary>
        /// Number of units the server reports as already produced in the current batch; only
        /// ProductedLeftNum reads it.
        /// </summary>
        public int ServerHadProductNum { private get; set; }

        /// <summary>
        /// 【下一波次还有产多少】
        /// </summary>
        public int ProductedLeftNum
        {
            get
            {
                MapBuildingState buildingState = GetCurBuildingState();
                if (buildingState == MapBuildingState.Building)
                {
                    // Elapsed seconds divided by the per-unit time, in integer arithmetic, give
                    // the units finished since the start. For example, a batch of 10, a server
                    // count of 2, 125 s elapsed and 60 s per unit give 10 - (2 + 2) = 6.
                    return ProductingSumNum - (ServerHadProductNum + (TimeKit.GetSecondTime() - BuildingServceStateStartTime) / GetProductCostTime(Lv));
                }
                return 0;
            }
        }

        private int productingSumNum;
        /// <summary>
        /// 【此次正在生产的总数是多少】
        /// </summary>
        public int ProductingSumNum
        {
            // Clamped to the free room, so a stored batch larger than the room is reported
            // smaller; for example, a limit of 50 with 45 owned caps it at 5.
            get { return Mathf.Clamp(productingSumNum, 0, MayProductMaxNum); }
            set { productingSumNum = value; }
        }

        private int townOwnNum;
        /// <summary>
        /// 【当前城镇该种军队【包括部署波次在内】拥有量】
        /// 注意该值：【包括城防部署的那一波】
        /// </summary>
        public int TownOwnNum
        {
            get { return Mathf.Clamp(townOwnNum, 0, GetAttrValue(Lv, MapBuildingAttributeType.CityDefenceNumLimit)); }
            set { townOwnNum = value; }
        }

        /// <summary>
        /// 【生产数量上限】
        /// </summary>
        public int MayProductMaxNum
        {
            get
            {
                // Never negative while the limit is non-negative, since TownOwnNum is clamped to
                // that limit.
                return GetAttrValue(Lv, MapBuildingAttributeType.CityDefenceNumLimit) - TownOwnNum;
            }

        }

        public override int Lv
        {
            // The building has no level of its own; it follows the parent town, or uses 1 when
            // there is no parent.
            get { return ParenTileTownData != null ? ParenTileTownData.Lv : 1; }
        }

        //下一操作
        public override MapBuildingOperateType GetNextMayOperateState()
        {
            //目前为生产状态
            return MapBuildingOperateType.Product;
        }

        protected override bool IsMeetCondition(ConditionState state, ref string str, ref ConditionState noMeetState)
        {
            bool isMeet = base.IsMeetCondition(state, ref str, ref noMeetState);
            if (state == ConditionState.IsCanProduct)
            {
                if (MayProductMaxNum <= 0)
                {
                    str = Lang.get("CityDefence_Tip9");
                    isMeet = false;
                    noMeetState = ConditionState.IsCanProduct;
                }
                else
                {
                    // -1 means the player has set no amount, so the computed maximum is used; that
                    // value is already clamped to the same free room, so only an amount set by the
                    // player can fail this check.
                    int setReadyNum = ReadyProductNum == -1 ? GetCanProductMaxNum() : ReadyProductNum;
                    if (setReadyNum > GetAttrValue(Lv, MapBuildingAttributeType.CityDefenceNumLimit) - TownOwnNum)
                    {
                        str = Lang.get("CityDefence_Tip12");
                        isMeet = false;
                        noMeetState = ConditionState.IsCanProduct;
                    }
                }
            }

            return isMeet;
        }

        public override int GetCurrentHP()
        {
            // Always returns the default HP for the level, so damage does not show in this value.
            return GetDefaultHpByLv(Lv);
        }

        public override int GetCurStateLeftTime()
        {
            int curLeftTime = base.GetCurStateLeftTime();
            MapBuildingState buildingState = GetCurBuildingState();
            // For example, with 60 s per unit and 125 s elapsed, 60 - 5 = 55 s are left.
            if (buildingState == MapBuildingState.Building)
            {
                // Seconds remaining in the current unit's production cycle: the per-unit time minus
                // the elapsed time taken modulo the per-unit time.
                curLeftTime = GetProductCostTime(Lv) - (TimeKit.GetSecondTime() - BuildingServceStateStartTime) % GetProductCostTime(Lv);
            }
            return curLeftTime;
        }

        public override MapBuildingState GetCurBuildingState()
        {
            MapBuildingState buildingState = BuildingServceState;
            if (buildingState == MapBuildingState.Building)
            {
                // The batch counts as finished once the start time plus the per-unit time
                // multiplied by the batch size is reached; for example, a start at 1000, 60 s per
                // unit and 10 units give Idle from 1600 on, without waiting for the server.
                if (TimeKit.GetSecondTime() >= BuildingServceStateStartTime + GetProductCostTime(Lv) * ProductingSumNum)
                {
                    return MapBuildingState.Idle;
                }
            }
            return BuildingServceState;
        }

        /// <summary>
        /// 计算出当前城镇 【生产npc】 可生产的最大数量
        /// </summary>
        /// <returns></returns>
        public int GetCanProductMaxNum()
        {
            // Starts at int.MaxValue so that the first resource sets the minimum; with no cost
            // resources, the clamp below brings the result down to the free room.
            int num = int.MaxValue;
            //当前，检查此城镇的储存
            int curStorageNum = 0;
            MapBuildingOperateType operateType = GetNextMayOperateState();
            Dictionary<ResType, long> costResDic = GetOperateCostResTypes(operateType);
            costResDic.Keys.ToList().ForEach(
                (ResType resType) =>
                {
                    // For each resource the operation costs, the stored amount of the matching
                    // storage goods is divided by the per-unit cost and floored. For example, 500
                    // stored at 30 each allows 16 and 100 at 20 allows 5, giving 5, which is then
                    // clamped to the free room.
                    curStorageNum = Mathf.FloorToInt((float)this.ParenTileTownData.CurBuildingStorageData.CurStorageResNumDic[
                        MapBuildingModel.Instance.GetTownStorageGoodsType(resType)] / GetProductCostRes(Lv, resType));
                    num = Mathf.Min(num, curStorageNum);
                }
            );
            num = Mathf.Clamp(num, 0, MayProductMaxNum);

            return num;
        }

    }
}
