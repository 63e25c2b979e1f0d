/*
 * Extends MiniMapTownData with a city state and its time window, a star flag and storage data. The
 * constructor takes config and exp from MapTownModel.Instance.TownDataS when the sid is there, and
 * otherwise loads the config from ConfigManager and builds the unlock building list. GetMiniData,
 * GetAward, LvConfig and IsCanUpgrade_Resource all index TownDataS by SID, so they need that town
 * to be in the dictionary.
 */
using System;
using System.Collections.Generic;
using GameLib;

using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    public class SociatyCityData:MiniMapTownData
    {
        public MapCityState state;
        public int stateStartTime;
        public int stateEndTime;
        //是否有最大联盟标志
        public bool IsStar;

        //自己是否参与本次战斗
        public int FightType = -1;
        /// <summary>
        /// Starts empty; IsCanUpgrade_Resource reads its per-goods counts.
        /// </summary>
        public TileTownBuilding_StorageData mStorageData = new TileTownBuilding_StorageData();

        public SociatyCityData(long sid)
        {
            if (MapTownModel.Instance.TownDataS.ContainsKey(sid))
            {
                this.config = MapTownModel.Instance.TownDataS[sid].config;
                exp = MapTownModel.Instance.TownDataS[sid].Exp;
            }
            else
            {
                this.config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sid);
                UnlockBuildingConfigDic = GetUnlockBuildingList();
            }
        }

        //获取MiniMapTownData

        public MiniMapTownData GetMiniData()
        {
            return MapTownModel.Instance.TownDataS[SID];
        }

        public List<ItemData> GetAward()
        {
            MiniMapTownData townData = GetMiniData();
            // Award depends on the level of the shared town entry, not on this object.
            return townData.config.GetOccupyAwardByLv(townData.Lv);
        }

        /// <summary>
        /// 设置最大联盟标志
        /// </summary>
        public void SetStar()
        {
            // A null or empty star list clears the flag.
            if (SociatySystemModel.Inst.StarCitySid == null || SociatySystemModel.Inst.StarCitySid.Count < 1)
            {
                IsStar = false;
            }
            else
            {
                IsStar = SociatySystemModel.Inst.StarCitySid.Contains(this.SID);
            }

        }
        public MapTownLvConfig LvConfig
        {
            get { return ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(GetMiniData().Lv); }
        }

        /// <summary>
        /// 是否满足该联盟领地升级条件
        /// </summary>
        /// <returns></returns>
        public bool IsCanUpgrade_Resource()
        {
            // Only a Normal-position member or the user whose Uid equals the city's CityerUID gets
            // past this check; anyone else gets false.
            if (SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.Normal || SociatySystemModel.Inst.MySelf.Uid == GetMiniData().CityerUID.ToString())
            {
                // Experience still missing for this level, for example 500 needed minus 320 held
                // gives 180.
                int value = GetMiniData().GetExpByLv(GetMiniData().Lv) - GetMiniData().Exp;
                Dictionary<ResType, long> resourceType = LvConfig.GetUpgradeResCost(GetMiniData().TownType, value);
                foreach (var res in resourceType)
                {
                    // Each resource cost is mapped to its storage goods type, and any single
                    // shortfall fails the whole check.
                    if (res.Value > mStorageData.CurStorageResNumDic[MapBuildingModel.Instance.GetTownStorageGoodsType(res.Key)])
                        return false;
                }
                return true;
            }
            else {
                return false;
            }
        }
    }
} 
