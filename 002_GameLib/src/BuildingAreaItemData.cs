/*
 * Represents one building area slot by pairing the area's config and ID with the building data
 * placed there. It answers questions about sort rank, emptiness, build and upgrade eligibility and
 * render model, mostly by delegating to BuildingItemData and the BuildingManager singleton.
 * IsTempCanUpgrade only returns the value cached by the last IsCanUpgrade call, and is false
 * before the first call.
 */
using UnityEngine;

namespace GameLib {
    public class BuildingAreaItemData {
        public long BuildingAreaSID;
        public BuildingItemData BuildingItemData;
        public BuildingAreaConfig BaseConfig;
        //每次升级开始时也就是点击升级按钮计算一次，因为升级是一个异步过程，升级完成时再计算发现已经不能升级了，不符合预期
        private bool isTempCanUpgrade = false; 

        public BuildingAreaItemData(long _BuildingAreaSID, BuildingItemData _BuildingItemData, BuildingAreaConfig _BaseConfig) {
            BuildingAreaSID = _BuildingAreaSID;
            BaseConfig = _BaseConfig;
            this.BuildingItemData = _BuildingItemData;
        }
        
        /// <summary>
        /// Specific building types get fixed ranks first, then cropland, sawmill, stone pit, iron
        /// mine and house types are checked in that order, and anything else gets 18; for example
        /// Barrack gives 1 and a cropland type gives 13.
        /// </summary>
        public int GetBuildingLinkSortID() {
            var model = (BuildingSID)BuildingItemData.SID;
            switch (model) {
              case BuildingSID.DrillGround:
                  return 3;
              case BuildingSID.Barrack:
                  return 1;
              case BuildingSID.Invalides:
                  return 2;
              case BuildingSID.TechnologyAcademy:
                  return 4;
              case BuildingSID.DefensiveWall:
                  return 6;
              case BuildingSID.WareHouse:
                  return 8;
              case BuildingSID.WarHall:
                  return 9;
              case BuildingSID.TradeDock:
                  return 10;
            }
            if (BuildingManager.Inst.IsCroplandBuilding(model)) {
                return 13;
            }
            if (BuildingManager.Inst.IsSawmillBuilding(model)) {
                return 14;
            }
            if (BuildingManager.Inst.IsStonePitBuilding(model)) {
                return 15;
            }
            if (BuildingManager.Inst.IsIronMineBuilding(model)) {
                return 16;
            }
            if (BuildingManager.Inst.IsHouseBuilding(model)) {
                return 17;
            }
            return 18;
        }

        /// <summary>
        /// The area is empty only at level 0, either with no building (SID -1) or with a fake
        /// placeholder whose config allows exactly one type other than -1. For example, IsFake with
        /// BuildType {5} is empty, but BuildType {5,6} is not.
        /// </summary>
        public bool IsEmptyArea()
        {
            return 
                (BuildingItemData.SID == -1 
                    || (BuildingItemData.IsFake 
                        && BuildingItemData.SID != -1 
                        && BaseConfig.BuildType.Length == 1 
                        && BaseConfig.BuildType[0] != -1))
                && BuildingItemData.LV == 0;
        }
        
        public bool IsCanBuild()
        {
            // A LordMansion level equal to Precondition is enough.
            return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.LordMansion).LV >= BaseConfig.Precondition;
        }
        
        public bool IsCanUpgrade()
        {
            isTempCanUpgrade = BuildingItemData.IsCanPromoteLV();
            return isTempCanUpgrade;
        }

        public bool IsTempCanUpgrade
        {
            get => isTempCanUpgrade;
        }

        public string GetRenderModelAddrTail() {
            return BuildingItemData.GetBuildingModel();
        }


        /// <summary>
        /// The link is cleared on both sides, so the role no longer refers to this building after
        /// Reduce.
        /// </summary>
        public void DismantleEnd() {
            BuildingItemData.Reduce();
            if (BuildingItemData.LinkRole != null) {
                BuildingItemData.LinkRole.LinkBuildingItemData = null;
                BuildingItemData.LinkRole = null;
            }
        }
    }

}
