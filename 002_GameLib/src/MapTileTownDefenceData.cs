/*
 * Holds the wall and garrison data for one wall of a town, inner or outer, which is chosen at
 * construction. InitTown must run before NowWallHp is read or set to a new value, because both use
 * the town record, once for its state and once as the event payload. Garrison limits are read back
 * with attribute bonuses applied, while the raw value is what gets stored.
 */
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Time;
using UnityEngine;

namespace GameLib
{
    public class MapTileTownDefenceData
    {
        public WallType wallType = WallType.InWall;
        private MapTileTownData mCityData;

        public List<MapArmyData> fightArmyInfo = new List<MapArmyData>();//防御队伍
        public List<MapArmyData> userArmyInfo = new List<MapArmyData>();//用户主动部署的数据
        public string armyGroupUid;
        public string armGroupName;
        public string armGroupSimpleName;
        public IconInfo armyGroupflag;
        public int CityPiontArmyNum;

        public int npcDefencerMaxNum;

        public MapTileTownDefenceData(WallType type)
        {
            wallType = type;
        }

        public int NpcDefencerMaxNum
        {
            get
            {
                // The getter applies the garrison attribute bonus to the stored raw value and
                // truncates it to int; the setter stores the raw value, so reading back after a
                // set can give a different number.
                return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence((double)npcDefencerMaxNum, AddAttrType.Sociaty_City_Garrison_ArmyNum);
            }
            set
            {
                npcDefencerMaxNum = value;
            }
        }
        private int nowWallHp;
        public int NowWallHp
        {
            get
            {
                // While the town is in the Normalcy or Protect state, every read overwrites the
                // stored value with MaxWallHp, so the wall reads as full; if MaxWallHp was never
                // assigned, this gives -1.
                if (mCityData.State == MapCityState.Normalcy || mCityData.State == MapCityState.Protect)
                {
                    nowWallHp = MaxWallHp;
                }
                return nowWallHp;
            }
            set
            {
                // Fires the change event after the new value is stored, and only when the value
                // actually differs.
                if (nowWallHp != value)
                {
                    nowWallHp = value;
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnMapCityWallHpChange, mCityData);
                }
            }
        }

        private int maxWallHp = -1;
        public int MaxWallHp
        {
            get
            {
                return maxWallHp;
            }
            set
            {
                maxWallHp = value;
            }
        }

        /// <summary>
        /// city是否已经被占领，被占领时服务端的uid是“0”
        /// </summary>
        public bool IsOccupy
        {
            get
            {
                // True only when the uid is non-empty and not "0"; a null, empty or "0" uid counts
                // as not occupied.
                return !string.IsNullOrEmpty(this.armyGroupUid) && this.armyGroupUid != "0";
            }
        }

        public void InitTown(MapTileTownData _data)
        {
            mCityData = _data;
        }

        //城墙种类
        public enum WallType
        {         
            InWall,     //内侧城墙
            OutWall,    //外侧城墙
        }
    }
}
