/*
 * Chooses the map actions and the next maintenance operation for a bow tower inside a town, both
 * by comparing current HP with the HP attribute for the level.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib {
    public class TileTownBuilding_BowTowerData : MapTileTownBuildingData {
        public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v) {
            List<PlayerMapFunc> tileBtnList = new List<PlayerMapFunc>();
            // Rebuild or repair is offered only to the owning guild and only when the town owner
            // check passes; at full HP neither is added. Other players get the attack action
            // unless the parent town's spriteId is 254, and the view action is appended in every
            // case.
            if (IsMySociatyData) {
                // 左侧建筑维修
                if (ParenTileTownData.IsCityOwner()) {
                    if (GetCurrentHP() == 0) {
                        // 重建
                        tileBtnList.Add(PlayerMapFunc.Rebuild_MapBuilding);
                    } else if (GetCurrentHP() < GetAttrValue(Lv, MapBuildingAttributeType.HP)) {
                        // 修理，有HP时显示修理 飘城镇资源数据
                        tileBtnList.Add(PlayerMapFunc.Repair_MapBuilding);
                    }
                }
            } else if (ParenTileTownData.spriteId != 254) {
                tileBtnList.Add(PlayerMapFunc.JingGong_DiTuJianZhu);
            }
            // 查看
            tileBtnList.Add(PlayerMapFunc.Check_DiTuJianZhu);
            return tileBtnList;
        }

        public override MapBuildingOperateType GetNextMayOperateState() {
            MapBuildingOperateType operateType = MapBuildingOperateType.None;
            // HP at or below 0 gives Rebuild, any HP below the level maximum gives Repair, and
            // full HP gives None; for example, 300 of 500 HP returns Repair.
            if (this.GetCurrentHP() <= 0) {
                //重建
                operateType = MapBuildingOperateType.Rebuild;
            } else if (this.GetCurrentHP() < GetAttrValue(Lv, MapBuildingAttributeType.HP)) {
                //维修
                operateType = MapBuildingOperateType.Repair;
            }
            return operateType;
        }
    }
}
