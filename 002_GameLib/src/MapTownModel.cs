/*
 * Keeps the client-side view of map towns and map areas. It builds one entry per configured area
 * and per town, then overlays ownership, experience and colour data that arrive from the server as
 * Erlang terms. ParseServerData is the bulk entry point: it resets area ownership, then passes
 * each sociaty's town list and area list to the two private parsers. OnCityChange,
 * OnSociatyNameChange, OnSociatyFlagChange and OnCityExpChange patch single towns as change
 * messages arrive. Query methods read the two dictionaries to answer questions about ownership,
 * colour, power and level, and CanAtkMainCity and TownIsCanUpgrade combine that data with the
 * player's own sociaty from SociatySystemModel. A per-town cycle count scales base HP, and a few
 * config values are cached lazily in private fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Time;
using System.Text;

namespace GameLib
{
    /// <summary>
    /// 城市相关
    /// </summary>
    public class MapTownModel : ModelBase
    {
        #region 单例
        /// <summary>
        /// Created lazily by Instance; Dispose sets it back to null, so the next access builds a
        /// fresh model and reloads config.
        /// </summary>
        static MapTownModel instance = null;
        public static MapTownModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MapTownModel();
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// Keyed by area config id cast to int. ParseServerData resets every entry's owner to "0",
        /// its colour to -1 and its name to empty before it applies server data.
        /// </summary>
        public Dictionary<long, MiniMapAreaData> AreaDataS = new Dictionary<long, MiniMapAreaData>();
        /// <summary>
        /// Keyed by town SID, with one entry per MapAreaTownConfig. Entries are not added or
        /// removed after InitData; only their ownership fields change.
        /// </summary>
        public Dictionary<long, MiniMapTownData> TownDataS = new Dictionary<long, MiniMapTownData>();
        /// <summary>
        /// -1 marks the start time as not yet computed. MapTownEquipStartTime fills it on first
        /// read and returns the cached value after that.
        /// </summary>
        private int mMapTownEquipStartTime = -1;
        private MapTownCycleConfig townCycleConfig = null;
        /// <summary>
        /// Maps a town SID to the accumulated cycle count last sent by the server. Towns with no
        /// entry get no HP bonus in CaleBaseHpForTownCycle.
        /// </summary>
        public Dictionary<long, int> TownsCycleNum = new Dictionary<long, int>();
        /// <summary>
        /// Upper bound on the time elapsed since the server-combine time, in the units of that
        /// difference, for which CheckCityOpenFightIsShow returns true.
        /// </summary>
        private long m_nMaxCityOpenFightNeedTime = -1;

        public MapTownModel()
        {
            InitData();
        }

        /// <summary>
        /// Rebuilds both dictionaries from config. Clearing first lets it run again without
        /// duplicate-key errors, but Dictionary.Add still throws if two configs in one table share
        /// an id.
        /// </summary>
        public void InitData()
        {
            AreaDataS.Clear();
            TownDataS.Clear();
            long[] areaIds = ConfigManager.Instance.GetConfigSidDic<MapAreaConfig>();
            MapAreaConfig areaData;
            for (int i = 0; i < areaIds.Length; i++)
            {
                areaData = ConfigManager.Instance.GetConfigFromDic<MapAreaConfig>(areaIds[i]);
                MiniMapAreaData miniAreadata = new MiniMapAreaData();
                // The dictionary key is this int-cast id, not the raw long id.
                miniAreadata.SID = (int)areaData.id;
                miniAreadata.MapAreaData = areaData;
                AreaDataS.Add(miniAreadata.SID, miniAreadata);
            }

            long[] TownDataIds = ConfigManager.Instance.GetConfigSidDic<MapAreaTownConfig>();
            MapAreaTownConfig townData;
            for (int i = 0; i < TownDataIds.Length; i++)
            {
                townData = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(TownDataIds[i]);
                // The town is keyed by the SID its constructor sets from the config.
                MiniMapTownData miniTownData = new MiniMapTownData(townData);
                TownDataS.Add(miniTownData.SID, miniTownData);
            }
        }



        /// <summary>
        /// Expects one element per sociaty, each an array of [uid, name, towns, areas, icon id as
        /// string, colour id]. Areas are reset first, so any area not listed ends up unowned. Towns
        /// are not reset, so a town keeps its previous owner fields unless a listed sociaty
        /// overwrites them.
        /// </summary>
        public void ParseServerData(ErlArray _ReturnData)
        {
            long[] dataIds = new long[AreaDataS.Keys.Count];
            AreaDataS.Keys.CopyTo(dataIds, 0);
            for (int i = 0; i < dataIds.Length; i++)
            {
                MiniMapAreaData mapData = AreaDataS[dataIds[i]];
                mapData.sociatyUid = "0";
                mapData.OccupySociatyColorId = -1;
                mapData.sociatyName = "";
            }
            for (int i = 0; i < _ReturnData.Value.Length; i++)
            {
                ErlArray arr = _ReturnData.Value[i] as ErlArray;
                string uid = arr.Value[0].GetValueString();
                string name = arr.Value[1].GetValueString();
                IconInfo icon = new IconInfo(StringUtils.Str2Long(arr.Value[4].GetValueString()));
                int colorId = StringUtils.ToInt(arr.Value[5].GetValueString());
                // Keeps the player's own sociaty influence colour in step whenever that sociaty's
                // record is in the message.
                if (SociatySystemModel.Inst.MySociatyData != null)
                {
                    if (uid.Equals(SociatySystemModel.Inst.MySociatyData.Uid))
                    {
                        SociatySystemModel.Inst.MySociatyData.m_InfluenceColorId = colorId;
                    }
                }

                ErlArray towns = arr.Value[2] as ErlArray;
                // Towns are written before areas. ParseAreaServerData writes the same town fields
                // again for the towns it lists, so its values win for those towns.
                ParseTownServerData(towns, uid, name, icon);

                ErlArray areas = arr.Value[3] as ErlArray;
                ParseAreaServerData(areas, uid, name, icon, colorId);
            }
        }
        /// <summary>
        /// Each entry is [town SID, exp, [owner uid, owner name or empty list]]. The town's UV
        /// coordinate from config is mapped to the map area that contains it, and that area is
        /// marked as held by this sociaty in its colour. Unlike ParseTownServerData, it does not
        /// check that the SID is in TownDataS, so an unknown SID throws KeyNotFoundException.
        /// </summary>
        void ParseAreaServerData(ErlArray _AreaArray, string armyGroupUid, string armyGroupName, IconInfo armyGroupIcon, int _colorId)
        {
            for (int i = 0; i < _AreaArray.Value.Length; i++)
            {
                ErlArray arr = _AreaArray.Value[i] as ErlArray;
                long areaId = StringUtils.Str2Long(arr.Value[0].GetValueString());
                // The entry's id is a town SID. Its configured position, not an area id, decides
                // which area is updated.
                int[] _pos = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(areaId).UVCoord;
                long _mapAreaId = MapModel.Instance.GetAreaForUV(_pos[0], _pos[1]).id;

                ErlArray cityerinfo = arr.Value[2] as ErlArray;
                long onwerid = StringUtils.ToLong(cityerinfo.Value[0].GetValueString());
                string cityerName = "";
                // An empty Erlang list stands for no owner name and leaves cityerName empty.
                if (cityerinfo.Value[1].GetType() != typeof(ErlNullList))
                {
                    cityerName = cityerinfo.Value[1].GetValueString();
                }
                TownDataS[areaId].SociatyUid = armyGroupUid;
                TownDataS[areaId].SociatyName = armyGroupName;
                TownDataS[areaId].Exp = StringUtils.Str2Int(arr.Value[1].GetValueString());
                TownDataS[areaId].SociatyIcon = armyGroupIcon;
                TownDataS[areaId].cityer = cityerName;
                TownDataS[areaId].CityerUID = onwerid;

                // Several listed towns may lie in one area; each one simply writes the same
                // sociaty's values again.
                AreaDataS[_mapAreaId].OccupySociatyColorId = _colorId;
                AreaDataS[_mapAreaId].sociatyUid = armyGroupUid;
                AreaDataS[_mapAreaId].sociatyName = armyGroupName;


            }
        }
        /// <summary>
        /// Each entry is [town SID, exp, [owner uid, owner name or empty list]]. SIDs absent from
        /// TownDataS are skipped silently. Only town fields change here, never area ownership.
        /// </summary>
        void ParseTownServerData(ErlArray _TownArray, string armyGroupUid, string armyGroupName, IconInfo armyGroupIcon)
        {
            for (int i = 0; i < _TownArray.Value.Length; i++)
            {
                ErlArray arr = _TownArray.Value[i] as ErlArray;
                long cityId = StringUtils.Str2Long(arr.Value[0].GetValueString());
                if (TownDataS.ContainsKey(cityId))
                {
                    TownDataS[cityId].Exp = StringUtils.Str2Int(arr.Value[1].GetValueString());
                    ErlArray cityerinfo = arr.Value[2] as ErlArray;
                    long onwerid = StringUtils.ToLong(cityerinfo.Value[0].GetValueString());
                    string cityerName = "";
                    if (cityerinfo.Value[1].GetType() != typeof(ErlNullList))
                    {
                        cityerName = cityerinfo.Value[1].GetValueString();
                    }
                    TownDataS[cityId].SociatyUid = armyGroupUid;
                    TownDataS[cityId].SociatyName = armyGroupName;
                    TownDataS[cityId].SociatyIcon = armyGroupIcon;
                    TownDataS[cityId].CityerUID = onwerid;
                    TownDataS[cityId].cityer = cityerName;
                }
            }
        }

        /// <summary>
        /// 升级城建筑
        /// </summary>
        public void MapTownUpgrade(long tsid, Dictionary<TownStorageGoodsType, long> ResCost, CallBack callBack)
        {
            // Serialises the cost as "goodsId,amount;" pairs and keeps the trailing semicolon. For
            // example, goods ids 101 and 102 with amounts 500 and 300 become "101,500;102,300;".
            // Each resource type is turned into a goods id through the tile's current storage
            // configs, so the SID must resolve to a town tile that has storage data.
            StringBuilder resGoods = new StringBuilder();
            MapTileTownData tileData = GeTileTownData((int)tsid);
            foreach (var res in ResCost)
            {
                resGoods.Append(tileData.CurBuildingStorageData.AllStorageGoodsConfigs[res.Key].id).Append(",").Append(res.Value).Append(";");
            }
            // The request and callback are handed to MapTownNet; this model's data is not changed
            // here.
            GameNetBase. getNet<MapTownNet>().MapTownUpgrade(tsid, resGoods.ToString(), callBack);
        }

        /// <summary>
        ///  城建筑属性名称
        /// </summary>
        public string GetTownAttrName(TownLvAttrType attrType)
        {
            // Any attribute type without a case, such as DefenceLimitNum, returns an empty string.
            string attrName = "";
            switch (attrType)
            {
                case TownLvAttrType.InsideWallHp:
                    attrName = Lang.get("TownLvAttrName_0");
                    break;
                case TownLvAttrType.OutsideWallHp:
                    attrName = Lang.get("TownLvAttrName_1");
                    break;
                case TownLvAttrType.GuardSize:
                    attrName = Lang.get("TownLvAttrName_2");
                    break;
                case TownLvAttrType.NpcSingleFightValue:
                    attrName = Lang.get("TownLvAttrName_3");
                    break;
                case TownLvAttrType.PatrolExpPerHour:
                    attrName = Lang.get("TownLvAttrName_4");
                    break;
                case TownLvAttrType.BarracksCapacity:
                    attrName = Lang.get("TownLvAttrName_5");
                    break;
            }
            return attrName;
        }

        /// <summary>
        /// 城市是否可以升级
        /// </summary>
        public bool TownIsCanUpgrade(int sid, bool isShowNotice = false)
        {
            // Checks run in a fixed order, and the first failure decides the tip: not this
            // sociaty's town, not the city owner, under attack, at max level, then not enough
            // resources. Failures on ownership or attack close the building info window. The
            // others ask the open panel to refresh, and only when a listener is registered.
            // isShowNotice controls only the floating tip; the close or refresh happens either
            // way.
            MapTileTownData TileData = GeTileTownData(sid);
            if (TileData == null)
            {
                // No tile, or a tile that is not a town tile, fails without any notice or UI
                // change.
                return false;
            }
            //非自己军团的城市
            if (!TileData.IsMySociatyData)
            {
                if (isShowNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_38"));
                }
                if (ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.MapTownBuildingInfoWindow))
                {
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownBuildingInfoWindow);
                }
                return false;
            }

            //是否是城主
            if (!TileData.IsCityOwner())
            {
                if (isShowNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_36"));
                }
                if (Main.Inst.GlobalEvent.ContainsEvent(eNameUI.RefreshTownBuildingPanel))
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
                }
                return false;
            }

            //是否攻城
            if (TileData.State == MapCityState.Fighting)
            {
                if (isShowNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_37"));
                }
                if (ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.MapTownBuildingInfoWindow))
                {
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownBuildingInfoWindow);
                }
                return false;
            }
            //是否满级
            if (TileData.Lv >= TileData.MaxLv)
            {
                if (isShowNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_43"));
                }
                if (Main.Inst.GlobalEvent.ContainsEvent(eNameUI.RefreshTownBuildingPanel))
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
                }
                return false;
            }

            //资兵源是否满足升级条件
            if (!TileData.IsCanUpgrade_Resource())
            {
                if (isShowNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_33"));
                }
                if (Main.Inst.GlobalEvent.ContainsEvent(eNameUI.RefreshTownBuildingPanel))
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
                }
                return false;
            }

            return true;
        }
        /// <summary>
        /// 取得区域颜色列表
        /// </summary>
        public List<long> GetAreaColorList()
        {
            // Adds one entry per occupied area, so a sociaty holding three areas contributes its
            // colour three times. Unowned areas, whose colour is -1, are skipped.
            List<long> colorList = new List<long>();
            long[] dataIds = new long[AreaDataS.Keys.Count];
            AreaDataS.Keys.CopyTo(dataIds, 0);
            for (int i = 0; i < dataIds.Length; i++)
            {
                if (AreaDataS[dataIds[i]].OccupySociatyColorId != -1)
                {
                    colorList.Add(AreaDataS[dataIds[i]].OccupySociatyColorId);
                }
            }
            return colorList;
        }
        public long GetOccupyColorBySocitayId(string _socitayUid)
        {
            // Returns -1 when the sociaty holds no area. Otherwise it returns the colour of the
            // last matching area in key order. ParseAreaServerData and SetSociatyAreaColor give
            // all of one sociaty's areas the same colour.
            long colorId = -1;
            long[] dataIds = new long[AreaDataS.Keys.Count];
            AreaDataS.Keys.CopyTo(dataIds, 0);
            for (int i = 0; i < dataIds.Length; i++)
            {
                if (AreaDataS[dataIds[i]].sociatyUid.Equals(_socitayUid))
                {
                    colorId = AreaDataS[dataIds[i]].OccupySociatyColorId;
                }
            }
            return colorId;
        }
        public void SetSociatyAreaColor(string sociatyID, long colorId)
        {
            // Recolours every area the sociaty currently holds and leaves all others untouched.
            // The change lasts until the next ParseServerData resets colours.
            long[] dataIds = new long[AreaDataS.Keys.Count];
            AreaDataS.Keys.CopyTo(dataIds, 0);
            for (int i = 0; i < dataIds.Length; i++)
            {
                if (AreaDataS[dataIds[i]].sociatyUid.Equals(sociatyID))
                {
                    AreaDataS[dataIds[i]].OccupySociatyColorId = colorId;
                }
            }
        }

        /// <summary>
        /// 进入地图 initmapdatabysid 接受到的数据解析
        /// </summary>
        public void GetInitServerEventRed(ErlArray _Data)
        {
            MapAreaConfig areaData = MapModel.Instance.GetAreaForUV((int)MapModel.Instance.myCityMapPos.x, (int)MapModel.Instance.myCityMapPos.y);
            // Reads the first two elements as flags: a value of 1 gives true and any other value
            // gives false.
            bool isShowAreaRed = StringUtils.Str2Int(_Data.Value[0].GetValueString()) == 1 ? true : false;
            bool isShowAttackTime = StringUtils.Str2Int(_Data.Value[1].GetValueString()) == 1 ? true : false;
        }

        public MapTileTownData GeTileTownData(int tsid)
        {
            // Looks up the tile by the town's configured UV coordinate, packed into an int key.
            // The as cast yields null when the tile there is not a MapTileTownData.
            MapAreaTownConfig cfg = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(tsid);
            return MapModel.Instance.GetMapTileData(MapUtils.UVToInt(cfg.UVCoord[0], cfg.UVCoord[1])) as MapTileTownData;
        }
        public void OnCityChange(long citysid, long ArmyGropUid, string ArmyGropName, int nowExp, IconInfo iocn, ErlArray stateInfo, bool isAbandon = false)
        {
            // A null previous owner is treated as "0", the uid that the other methods here treat
            // as no owner, so the string comparison below still works.
            string oldArmyGropSid = TownDataS[citysid].SociatyUid;
            if (oldArmyGropSid == null)
            {
                oldArmyGropSid = "0";
            }
            // The long uid is stored as its decimal string. The city owner name and uid are
            // cleared because the town has changed hands.
            TownDataS[citysid].SociatyUid = ArmyGropUid.ToString();
            TownDataS[citysid].SociatyName = ArmyGropName;
            TownDataS[citysid].Exp = nowExp;
            TownDataS[citysid].SociatyIcon = iocn;
            TownDataS[citysid].cityer = "";
            TownDataS[citysid].CityerUID = 0;

            if (TownDataS[citysid].config.IsCapital)
            {
                int[] _pos = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(citysid).UVCoord;
                long _mapAreaId = MapModel.Instance.GetAreaForUV(_pos[0], _pos[1]).id;
            }

            // This runs before the early return, so the town leaves the player's fighting list
            // even when the owner is unchanged.
            if (SociatySystemModel.Inst.MySociatyData != null)
            {
                SociatySystemModel.Inst.MySociatyData.RemoveFightingCityData(citysid);
            }

            // When the owner is unchanged, exp and icon are still updated, but no city lists
            // change and no events are sent. For example, an old owner "0" and a new owner 0 give
            // "0" == "0" and return here.
            if (oldArmyGropSid == ArmyGropUid.ToString())
            {
                return;
            }
            // A change to the player's sociaty adds a SociatyCityData built from stateInfo as
            // [state, start time, end time] and queues the siege-victory effect and window. A
            // change to any other sociaty removes the town from the player's city list.
            if (SociatySystemModel.Inst.HasSociaty())
            {
                if (ArmyGropUid.ToString() == SociatySystemModel.Inst.MySociatyData.Uid)
                {
                    SociatyCityData cityData = new SociatyCityData(citysid);

                    cityData.state = (MapCityState)StringUtils.Str2Int(stateInfo.Value[0].GetValueString());
                    cityData.stateStartTime = StringUtils.Str2Int(stateInfo.Value[1].GetValueString());
                    cityData.stateEndTime = StringUtils.Str2Int(stateInfo.Value[2].GetValueString());
                    SociatySystemModel.Inst.MySociatyData.AddCityData(cityData);
                    TownChangeEffectModel.Inst.effectType = TownChangeEffectModel.EffectType.GongChengShengLi;
                    SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.CITYBATTLEATTACK, true);
                }
                else
                {
                    //放弃城池
                    SociatySystemModel.Inst.MySociatyData.RemoveCityData(citysid);
                }

            }
            // Both events are sent for every real change of owner, whether or not the player has a
            // sociaty.
            Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAbandonCity, citysid);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMapFloatingInfo, TileDataType.none);
        }

        public void OnSociatyNameChange(string socUid, string newName)
        {
            // Walks a copy of the keys. The loop bound comes from TownDataS, which matches the
            // copy because no towns are added or removed here.
            List<long> cityids = new List<long>(TownDataS.Keys);
            for (int i = 0; i < TownDataS.Count; i++)
            {
                long cityid = cityids[i];
                if (TownDataS[cityid].SociatyUid == socUid)
                {
                    TownDataS[cityid].SociatyName = newName;
                }
            }
        }

        public void OnSociatyFlagChange(string socUid, IconInfo icon)
        {
            // Same walk as OnSociatyNameChange; only towns held by socUid get the new icon.
            List<long> cityids = new List<long>(TownDataS.Keys);
            for (int i = 0; i < TownDataS.Count; i++)
            {
                long cityid = cityids[i];
                if (TownDataS[cityid].SociatyUid == socUid)
                {
                    TownDataS[cityid].SociatyIcon = icon;
                }
            }
        }
        public void OnCityExpChange(long citysid, int exp)
        {
            // Throws KeyNotFoundException for a SID that InitData did not load.
            TownDataS[citysid].Exp = exp;
        }

        /// <summary>
        /// 是否可以攻城
        /// </summary>
        public bool CanAtkMainCity(MapTileTownData towndata, bool needNotice = true)
        {
            // Without a sociaty nothing can be attacked. A town the sociaty already holds passes
            // at once.
            if (!SociatySystemModel.Inst.HasSociaty())
            {
                return false;
            }
            if (towndata.GetMiniMapData().IsOurTown)
            { //如果已是本军团控制的城池，就不用检查攻城条件了
                return true;
            }
            MapAreaTownConfig cfg = towndata.Config;

            // With no town condition and zero required power, the town passes. With no condition
            // but a power requirement, only the power check below applies.
            if (cfg.atkCondition == null || cfg.atkCondition.Length == 0)
            {
                if (cfg.AttackTownPower == 0)
                {
                    return true;
                }
            }
            bool isOk = true;
            string showTip = null;
            int haveMyTowns = 0;
            // atkCondition holds the required count at index 0, followed by town SIDs. For
            // example, {2, 11, 12, 13} with towns 11 and 13 held gives haveMyTowns = 2, which
            // meets the requirement of 2. showTip joins every listed town name with the lansign4
            // text, whether held or not. Each listed SID must exist in TownDataS, or the lookup
            // throws.
            for (int i = 1; cfg.atkCondition != null && i < cfg.atkCondition.Length; i++)
            {
                long sid = cfg.atkCondition[i];
                MiniMapTownData _miniTown = TownDataS[sid];
                if (!string.IsNullOrEmpty(showTip))
                {
                    showTip += Lang.get("lansign4");
                }
                showTip += _miniTown.config.name;
                if (!string.IsNullOrEmpty(_miniTown.SociatyUid) && _miniTown.SociatyUid.Equals(SociatySystemModel.Inst.MySociatyData.Uid))
                {
                    haveMyTowns++;
                }
            }
            if (cfg.atkCondition != null && cfg.atkCondition.Length > 0)
            {
                isOk = haveMyTowns >= (int)cfg.atkCondition[0];
            }

            int TownBasePower = cfg.AttackTownPower;
            // The sociaty's town influence must be at least AttackTownPower, and both checks must
            // pass.
            isOk = isOk && !(SociatySystemModel.Inst.GetSociatyTownInfluence() < TownBasePower);

            if (!isOk && needNotice)
            {
                // A power shortfall is reported ahead of the town condition. The else branch is
                // reached only when the town condition failed, so atkCondition[0] exists there.
                if (SociatySystemModel.Inst.GetSociatyTownInfluence() < TownBasePower)
                {
                    string legion_title = "";
                    legion_title = Lang.get("Map_Army_Tip27", cfg.name, TownBasePower);
                    PopViewManager.Instance.ShowPopView(legion_title, "", "", "");
                }
                else
                {
                    string legion_title = "";
                    legion_title = Lang.get("Map_Army_Tip6", cfg.name, (int)cfg.atkCondition[0], showTip);
                    PopViewManager.Instance.ShowPopView(legion_title, "", "", "");
                }
            }
            return isOk;
        }

        public bool IsMineTown(long townCitySid)
        {
            // Returns false when the player has no sociaty or the SID is not a loaded town.
            if (!SociatySystemModel.Inst.HasSociaty())
            {
                return false;
            }
            if (!TownDataS.ContainsKey(townCitySid))
            {
                return false;
            }
            MiniMapTownData _town = TownDataS[townCitySid];
            return SociatySystemModel.Inst.MySociatyData.Uid.Equals(_town.SociatyUid);
        }
        public int GetTownsTotalPower(List<MiniMapTownData> _towns)
        {
            // Sums each town's configured Power; an empty list gives 0.
            int totalPower = 0;
            for (int i = 0; i < _towns.Count; i++)
            {
                totalPower += _towns[i].config.Power;
            }
            return totalPower;
        }
        public int GetTownsTotalPower(List<long> _townSids)
        {
            // SIDs not found in TownDataS add nothing to the total.
            int totalPower = 0;
            for (int i = 0; i < _townSids.Count; i++)
            {
                long sid = _townSids[i];
                if (TownDataS.ContainsKey(sid))
                {
                    totalPower += TownDataS[sid].config.Power;
                }
            }
            return totalPower;
        }
        public List<MiniMapTownData> GetOccupyTownsForSociatyUid(string SociatyUid)
        {
            List<MiniMapTownData> towns = new List<MiniMapTownData>();
            // Null, empty and "0" all mean no owner, so they return an empty list rather than
            // every unowned town.
            if (string.IsNullOrEmpty(SociatyUid) || SociatyUid == "0")
                return towns;

            List<long> cityids = new List<long>(TownDataS.Keys);
            for (int i = 0; i < cityids.Count; i++)
            {
                if (TownDataS[cityids[i]].SociatyUid == SociatyUid)
                {
                    towns.Add(TownDataS[cityids[i]]);
                }
            }
            return towns;
        }

        public List<long> GetOccupyTownsIDForSociatyUid(string SociatyUid)
        {
            // Same filter as GetOccupyTownsForSociatyUid, but it returns the dictionary keys.
            List<long> towns = new List<long>();
            if (string.IsNullOrEmpty(SociatyUid) || SociatyUid == "0")
                return towns;

            List<long> cityids = new List<long>(TownDataS.Keys);
            for (int i = 0; i < cityids.Count; i++)
            {
                if (TownDataS[cityids[i]].SociatyUid == SociatyUid)
                {
                    towns.Add(cityids[i]);
                }
            }
            return towns;
        }

        /// <summary>
        /// 军团的所有首都
        /// </summary>
        public List<MiniMapTownData> GetOccupyTownCapitalForSociatyUid(string SociatyUid)
        {
            // Same filter as GetOccupyTownsForSociatyUid, narrowed to towns whose config marks
            // them as capitals.
            List<MiniMapTownData> towns = new List<MiniMapTownData>();
            if (string.IsNullOrEmpty(SociatyUid) || SociatyUid == "0")
                return towns;

            List<long> cityids = new List<long>(TownDataS.Keys);
            for (int i = 0; i < cityids.Count; i++)
            {
                if (TownDataS[cityids[i]].SociatyUid == SociatyUid
                    && TownDataS[cityids[i]].config.IsCapital)
                {
                    towns.Add(TownDataS[cityids[i]]);
                }
            }
            return towns;
        }

        public List<long> GetOccupyTownsForSociatyUidList(string SociatyUid)
        {
            // Returns each town's SID field. Because InitData keys towns by SID, the result
            // matches GetOccupyTownsIDForSociatyUid.
            List<long> towns = new List<long>();
            if (string.IsNullOrEmpty(SociatyUid) || SociatyUid == "0")
                return towns;

            List<long> cityids = new List<long>(TownDataS.Keys);
            for (int i = 0; i < cityids.Count; i++)
            {
                if (TownDataS[cityids[i]].SociatyUid == SociatyUid)
                {
                    towns.Add(TownDataS[cityids[i]].SID);
                }
            }
            return towns;
        }




        /// <summary>
        /// 城池出击开始时间
        /// </summary>
        /// <value>The map town equip start time.</value>
        public int MapTownEquipStartTime
        {
            get
            {
                // Global config 60 holds the start as six '+'-separated numbers: year, month, day,
                // hour, minute and second. Subtracting the epoch converted to local time reads
                // that value as local time and turns it into Unix seconds. A result earlier than
                // the server start time is raised to it, and the value is then cached.
                if (mMapTownEquipStartTime == -1)
                {
                    string[] strStartTime = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(60L).value.Split('+');
                    DateTime startTime = new DateTime(StringUtils.Str2Int(strStartTime[0]), StringUtils.Str2Int(strStartTime[1]), StringUtils.Str2Int(strStartTime[2]), StringUtils.Str2Int(strStartTime[3]), StringUtils.Str2Int(strStartTime[4]), StringUtils.Str2Int(strStartTime[5]));
                    //转化为1970年格林时间。
                    DateTime dt1970 = System.TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                    //时间转化
                    TimeSpan tspan = startTime.Subtract(dt1970);
                    int _time = (int)(tspan.TotalSeconds);
                    mMapTownEquipStartTime = _time > CommonModel.Inst.ServerStartTime ? _time : CommonModel.Inst.ServerStartTime;
                }
                return mMapTownEquipStartTime;
            }
        }

        /// <summary>
        /// 获取指定id的城名
        /// </summary>
        /// <param name="sid">Sid.</param>
        public string GetTownName(long sid)
        {
            // A SID with no config gives an empty name.
            MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sid);
            if (config != null)
            {
                return config.name;
            }
            return "";
        }

        /// <summary>
        /// 根据sid获取 city 类型
        /// </summary>
        /// <returns>The town type.</returns>
        /// <param name="sid">Sid.</param>
        public int GetTownType(long sid)
        {
            // Falls back to city_Town when the SID has no config.
            MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sid);
            if (config != null)
            {
                return config.type;
            }
            return (int)TileDataType.city_Town; ;
        }

        public string GetTownTypeName(long sid)
        {
            // Only the three city types have names. Any other type, or a missing config, gives an
            // empty string.
            MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(sid);
            if (config != null)
            {
                if (config.type == (int)TileDataType.city_Town)
                {
                    return Lang.get("Map_3x3City");
                }
                else if (config.type == (int)TileDataType.city_City)
                {
                    return Lang.get("Map_4x4City");
                }
                else if (config.type == (int)TileDataType.city_AvalonCity)
                {
                    return Lang.get("Map_5x5City");
                }
                return "";
            }
            return "";
        }
        public int GetTownLv(long sid)
        {
            // Returns 0 for a SID that is not a loaded town.
            if (TownDataS != null && TownDataS.ContainsKey(sid))
            {
                return TownDataS[sid].Lv;
            }
            return 0;
        }
        public MiniMapTownData GetTownData(long sid)
        {
            // Returns null for a SID that is not a loaded town.
            if (TownDataS != null && TownDataS.ContainsKey(sid))
            {
                return TownDataS[sid];
            }
            return null;
        }
        /// <summary>
        /// 根据城市类型 和等级  获取npc战力
        /// </summary>
        public int GetNpcFightValueByTownLvAndType(int type, int lv)
        {
            // The level indexes MapTownLvConfig directly. The int type is cast through byte, so
            // only its low 8 bits pick the TileDataType. Returns 0 when no config exists for that
            // level.
            int value = 0;
            MapTownLvConfig cfg = GetTownLvConfig(lv);
            if (cfg != null)
            {
                value = cfg.GetTownLvAttrValue((TileDataType)(byte)type, TownLvAttrType.NpcSingleFightValue);
            }
            return value;
        }
        /// <summary>
        /// 根据城市类型 和等级  获取最大驻守数
        /// </summary>
        public int GetMaxDefencerNumByTownLvAndType(int type, int lv)
        {
            // Same lookup as GetNpcFightValueByTownLvAndType, reading the DefenceLimitNum
            // attribute instead.
            int num = 0;
            MapTownLvConfig cfg = GetTownLvConfig(lv);
            if (cfg != null)
            {
                num = cfg.GetTownLvAttrValue((TileDataType)(byte)type, TownLvAttrType.DefenceLimitNum);
            }
            return num;
        }
        #region 城池有活动，数值变动消息
        public MapTownLvConfig GetTownLvConfig(int Lv)
        {
            // The config id is the level itself, so level 5 reads MapTownLvConfig id 5.
            return ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>((long)Lv);
        }
        MapTownCycleConfig TownCycleConfig
        {
            get
            {
                if (townCycleConfig == null)
                {
                    // Loaded once from cycle config id 1 and cached after that.
                    townCycleConfig = ConfigManager.Instance.GetConfigFromDic<MapTownCycleConfig>(1);
                }
                return townCycleConfig;
            }
        }
        //<var name="lan">[{城池id，累计循环次数}]</var>  
        //城池有累计循环次数概念，每隔一定时间，该参数会递增，服务器记录在城内设备上
        //城池数值变为 {当前城池血量}*（1+min（城池累计循环次数*单次加成/10000,最大加成/10000)）
        public void ParseTownsCycleNum(ErlArray arr)
        {
            // Each element is [town SID, count]. Counts overwrite earlier ones, and towns missing
            // from the message keep their old counts.
            for (int i = 0; i < arr.Value.Length; i++)
            {
                ErlArray _array = arr.Value[i] as ErlArray;
                long townsid = StringUtils.Str2Long(_array.Value[0].GetValueString());
                int curNum = StringUtils.Str2Int(_array.Value[1].GetValueString());
                TownsCycleNum[townsid] = curNum;
            }
        }

        public double CaleBaseHpForTownCycle(long _sid, double _basehp)
        {
            // The bonus rate is min(count × addtionOnce, addtionMax) / 10000. For example,
            // addtionOnce 200, count 3 and addtionMax 500 give 0.06, capped to 0.05, so base HP
            // 10000 becomes 10500. A town with no recorded count keeps its base HP.
            double basehp = _basehp;
            if (TownsCycleNum.ContainsKey(_sid))
            {
                int curNum = TownsCycleNum[_sid];
                float additonnow = TownCycleConfig.addtionOnce * curNum / 10000f;
                float cycleAddtionMaxRate = TownCycleConfig.addtionMax / 10000f;
                basehp = _basehp * (1 + Mathf.Min(additonnow, cycleAddtionMaxRate));
            }
            return basehp;
        }
        //控城战是否显示
        public bool CheckCityOpenFightIsShow()
        {
            // Shown only on a combined server, and only while the time since the combine time is
            // no more than m_nMaxCityOpenFightNeedTime.
            if (!CommonModel.Inst.CheckHasCombineServer())
            {
                return false;
            }
            long today = CommonModel.Inst.GetServerCombineTime();
            return TimeKit.GetNowUnixTime() - today <= m_nMaxCityOpenFightNeedTime;
        }

        #endregion

        public override void Dispose()
        {
            // Clearing the singleton makes the next Instance access build a new model, which
            // reloads config through InitData.
            base.Dispose();
            instance = null;


        }
    }
}
