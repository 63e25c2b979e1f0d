/*
 * Holds one map town's client state: its config, owning guild and holder, and an experience total
 * from which its level is derived using the per-level town config tables. The level is the first
 * level config whose experience threshold exceeds the total. Setting Exp recomputes the level,
 * raises a level-change event and, past an initial level of zero, pushes the new level into the
 * town's tile building data. Wall HP, barracks capacity and the experience band all read the
 * current level's config for this town's type. The config must be set before anything else, since
 * type, level and the building map all read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Config;
using HonorCore.Misc;

namespace GameLib
{
    public class MiniMapTownData
    {
        public MiniMapTownData()
        {
        }

        /// <summary>
        /// The config is assigned first because GetExpByLv, GetLvByExp and GetUnlockBuildingList
        /// all read it through TownType or this.config. The fields are written directly, not
        /// through Exp, so building a town raises no level-change event.
        /// </summary>
        public MiniMapTownData(MapAreaTownConfig _config)
        {
            config = _config;
            // Starts at the threshold of level minlevel - 1, which GetLvByExp maps back to the
            // first level whose threshold is above it, normally minlevel itself.
            exp = GetExpByLv(_config.minlevel - 1);
            level = GetLvByExp(exp);
            UnlockBuildingConfigDic = GetUnlockBuildingList();
        }

        public IconInfo SociatyIcon = new IconInfo(0);

        public string SociatyUid;

        public string SociatyName;

        public long CityerUID;

        public string cityer;

        public MapAreaTownConfig config;
        /// <summary>
        /// Cached result of TownScopeType; None means it has not been worked out yet.
        /// </summary>
        private TownScopeType townScopeType;

        /// <summary>
        /// Built once in the constructor: each bow-tower config for this town type maps to its
        /// packed tile positions, while city-defence and storage configs map to placeholder
        /// entries.
        /// </summary>
        public Dictionary<MapBuildingConfig, List<int>> UnlockBuildingConfigDic;

        /// <summary>
        /// Cache of area position lists keyed by the size passed to GetNaarCityPosListForSize.
        /// </summary>
        private Dictionary<int, List<int>> NaarCityPosList = new Dictionary<int, List<int>>();

        public MapTownLvConfig GetCurrTownLvConfig()
        {
            return MapTownModel.Instance.GetTownLvConfig(Lv);
        }

        public long SID
        {
            get
            {
                return config.id;
            }
        }

        public TownScopeType TownScopeType
        {
            get
            {
                // When mapShowType matches none of the four cases, the field stays None and the
                // switch runs again on every read.
                if (townScopeType == TownScopeType.None)
                {
                    switch(config.mapShowType)
                    {
                        case (int)TileDataType.city_Town:
                            townScopeType = TownScopeType.SmallTown;
                            break;
                        case (int)TileDataType.city_City:
                            townScopeType = TownScopeType.MediumTown;
                            break;
                        case (int)TileDataType.city_AvalonCity:
                            townScopeType = TownScopeType.BigCity;
                            break;
                        case (int)TileDataType.city_KingCity:
                            townScopeType = TownScopeType.ImperialCapital;
                            break;
                    }
                }
                return townScopeType;
            }
        }

        public TileDataType TownType
        {
            get { return (TileDataType)config.mapShowType; }
        }

        protected int exp;

        private int level;

        /// <summary>
        /// Any change of level raises OnCityLvUp, including a drop, with old level, new level and
        /// this town.
        /// </summary>
        public int Exp
        {
            get
            {
                return exp;
            }
            set
            {
                exp = value;
                int _oldLv = level;
                level = GetLvByExp(exp);
                if (_oldLv != level)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnCityLvUp, _oldLv, level, this);
                    // A previous level of zero (a town built with the default constructor, for
                    // example) skips the building refresh, so only real level changes touch tile
                    // buildings.
                    if (_oldLv != 0)
                    {
                        UpdateTownBuilding_OnTownUpgrade(level);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes a new town level into every building of this town's tile data. Each building gets
        /// the new ServerLv. Every type except Storage has its HP reset to the default for that
        /// level, and bow towers are also set back to Idle with no remaining time.
        /// </summary>
        private void UpdateTownBuilding_OnTownUpgrade(int newLv)
        {
            // Returns at once when the model has no tile data for this town.
            Dictionary<Def.TownBuildingType, Dictionary<int, MapTileTownBuildingData>> _data = MapTownModel.Instance.GeTileTownData((int)SID)?.TileBuildingDataDic;
            if (_data == null)
            {
                return;
            }
            foreach (var item in _data)
            {
                var _mapBuildingData = item.Value;
                // The inner dictionaries are read by i from 0 to Count - 1, so their keys must be
                // exactly that range.
                for (int i = 0; i < _mapBuildingData.Count; i++)
                {
                    _mapBuildingData[i].ServerLv = newLv;
                    if (item.Key != Def.TownBuildingType.Storage)
                    {
                        _mapBuildingData[i].CurServerHP = _mapBuildingData[i].GetDefaultHpByLv(newLv);
                        switch (item.Key)
                        {
                            case Def.TownBuildingType.BowTower:
                                _mapBuildingData[i].BuildingServceState = MapBuildingState.Idle;
                                _mapBuildingData[i].BuildingStateNeedTime = 0;
                                break;
                        }
                    }

                }
            }
        }


        public int Lv
        {
            get
            {
                // Level is kept within 0 to the config's maxlevel, whatever GetLvByExp returned.
                return Mathf.Clamp(level, 0, config.maxlevel);
            }
        }

        /// <summary>
        /// Walks the level configs in the order the config manager returns them and returns the id
        /// of the first one whose experience threshold for this town type is above _exp. For
        /// example, with thresholds 100 for level 1 and 300 for level 2, an _exp of 150 gives level
        /// 2. If no threshold is above it, the result is the number of configs minus one.
        /// </summary>
        public int GetLvByExp(int _exp)
        {
            long[] sids = ConfigManager.Instance.GetConfigSidDic<MapTownLvConfig>();
            foreach (var sid in sids)
            {
                MapTownLvConfig _cfg = ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(sid);
                int _neechExp = _cfg.GetTownLvAttrValue(TownType, TownLvAttrType.Exp);
                if (_exp < _neechExp)
                {
                    return (int)_cfg.id;
                }
                continue;
            }
            return sids.Length - 1;
        }

        /// <summary>
        /// Only the upper end is capped, at maxlevel. The result is the threshold stored under that
        /// level id, which is the experience at which that level is left.
        /// </summary>
        public int GetExpByLv(int _lv)
        {
            _lv = Mathf.Min(_lv, config.maxlevel);
            return ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(_lv).GetTownLvAttrValue(TownType, TownLvAttrType.Exp);
        }

        public int GetNowLvExp
        {
            get { return GetExpByLv(Lv); }
        }
        public int GetLastLvExp
        {
            get { return GetExpByLv(Lv - 1); }
        }

        /// <summary>
        /// Experience earned inside the current level. With thresholds 100 and 300, Exp 150 and Lv
        /// 2, this gives 150 - 100 = 50, and GetCurrentLVSegment gives 300 - 100 = 200.
        /// </summary>
        public int GetCurrentLVBeyond
        {
            get
            {
                return Exp - GetLastLvExp;
            }
        }

        public int GetCurrentLVSegment
        {
            get
            {
                return GetNowLvExp - GetLastLvExp;
            }
        }

        /// <summary>
        /// The level's base value is scaled by the town model's cycle adjustment for this town,
        /// then rounded up to an int.
        /// </summary>
        public int InsideWallHp
        {
            get
            {
                var _lvConfig = GetCurrTownLvConfig();
                int _sumValue = 0;
                _sumValue = _lvConfig.GetTownLvAttrValue(TownType, TownLvAttrType.InsideWallHp);
                double _initData = _sumValue;
                _initData = MapTownModel.Instance.CaleBaseHpForTownCycle(SID, _initData);
                return (int)Math.Ceiling(_initData);
            }
        }

        /// <summary>
        /// Unlike the inside wall, this is the raw level value with no cycle adjustment.
        /// </summary>
        public int OutsideWallHp
        {
            get
            {
                var _lvConfig = GetCurrTownLvConfig();
                int _sumValue = 0;
                _sumValue = _lvConfig.GetTownLvAttrValue(TownType, TownLvAttrType.OutsideWallHp);

                return _sumValue;
            }
        }

        public int BarracksCapacity
        {
            get
            {
                var _lvConfig = GetCurrTownLvConfig();
                int _sumValue = 0;
                _sumValue = _lvConfig.GetTownLvAttrValue(TownType, TownLvAttrType.BarracksCapacity);
                double _initData = _sumValue;
                _initData = MapTownModel.Instance.CaleBaseHpForTownCycle(SID, _initData);
                return (int)Math.Ceiling(_initData);
            }
        }

        /// <summary>
        /// Returns one fixed color when the player's own guild holds this town and another fixed
        /// color in every other case.
        /// </summary>
        public Color32 GetNameColor()
        {
            Color32 _addColor;
            if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.Uid == this.SociatyUid)
            {
                _addColor = new Color32(112,247,141,255);
            }
            else
            {
                _addColor = new Color32(129,203,255,255);
            }
            return _addColor;
        }

        /// <summary>
        /// Each size is computed once from the town's UV origin and config type, then served from
        /// NaarCityPosList.
        /// </summary>
        public List<int> GetNaarCityPosListForSize(int _size)
        {
            if (!NaarCityPosList.ContainsKey(_size))
            {
                var _furnacePos = MapUtils.GetMapInfoAreaPosList(config.UVCoord[0],config.UVCoord[1], _size, this.config.type);
                NaarCityPosList.Add(_size, _furnacePos);
            }
            return NaarCityPosList[_size];
        }

        public bool IsOccupy
        {
            get
            {
                // Both an empty uid and "0" count as no occupying guild.
                return !string.IsNullOrEmpty(SociatyUid) && !SociatyUid.Equals("0");
            }
        }

        public bool IsOurTown
        {
            get
            {
                if (!SociatySystemModel.Inst.HasSociaty())
                {
                    return false;
                }
                // Always false when the player has no guild, even if SociatyUid is also empty.
                return SociatySystemModel.Inst.GetMySociatyUid().Equals(SociatyUid);
            }
        }

        public bool IsMyFriend
        {
            get
            {
                if (!SociatySystemModel.Inst.HasSociaty())
                {
                    return false;
                }
                return SociatyAllyModel.Instance.IsMember(SociatyUid);
            }
        }

        /// <summary>
        /// True when the town's holder uid matches the player's uid, or when the player's guild
        /// position value is not above zero.
        /// </summary>
        public bool IsCityOwner()
        {
            var _isPlayerCity = CityerUID.ToString().Equals(PlayerModel.Inst.Uid);
            var _hasRights = ((int)SociatySystemModel.Inst.MySelf.Position) > 0;
            return _isPlayerCity || !_hasRights;
        }
        /// <summary>
        /// Builds the map stored in UnlockBuildingConfigDic. Only bow towers of the detail type
        /// tied to this town type get real positions. Other building configs are added only when
        /// they are city-defence or storage.
        /// </summary>
        protected Dictionary<MapBuildingConfig, List<int>> GetUnlockBuildingList()
        {
            Dictionary<MapBuildingConfig, List<int>> _townBoildingListDic = new Dictionary<MapBuildingConfig, List<int>>();
            long[] sids = ConfigManager.Instance.GetConfigSidDic<MapBuildingConfig>();
            foreach (var sid in sids)
            {
                MapBuildingDetailType _bowTowerDetailType = MapBuildingDetailType.NormalBowTower;
                switch (this.TownType)
                {
                    case TileDataType.city_Town:
                        _bowTowerDetailType = MapBuildingDetailType.LowBowTower;
                        break;
                    case TileDataType.city_City:
                        _bowTowerDetailType = MapBuildingDetailType.NormalBowTower;
                        break;
                    case TileDataType.city_KingCity:
                        _bowTowerDetailType = MapBuildingDetailType.AdvancedBowTower;
                        break;
                    case TileDataType.city_AvalonCity:
                        _bowTowerDetailType = MapBuildingDetailType.MagicBowTower;
                        break;
                }
                // This local shadows the config field, so the town's own config below is reached
                // through this.config.
                var config = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(sid);
                if (config.MapBuildingDetailType == _bowTowerDetailType)
                {
                    var _tmpUVOffset = config.uvPos;
                    List<int> _curBuildingIntUVList = new List<int>();
                    //大地图坐标系处理
                    for (int i = 0; i < _tmpUVOffset.Length; i++)
                    {
                        var _leftDownPoint = this.config.UVCoord;
                        int _KUV_u = _leftDownPoint[0] + _tmpUVOffset[i][0];
                        int _KUV_v = _leftDownPoint[1] + _tmpUVOffset[i][1];
                        // Each tile is the town's lower-left UV plus the building's offset, packed
                        // into one int. For example, an origin of (10, 20) plus an offset of (1,
                        // 2) packs (11, 22).
                        _curBuildingIntUVList.Add(MapUtils.UVToInt(_KUV_u, _KUV_v));
                    }
                    _townBoildingListDic.Add(config, _curBuildingIntUVList);
                }
                else
                {
                    switch (config.TownBuildingType)
                    {
                        case Def.TownBuildingType.CityDefence:
                            _townBoildingListDic.Add(config, new List<int>(){int.MaxValue,int.MaxValue });//实际不参与计算
                            break;
                        case Def.TownBuildingType.Storage:
                            _townBoildingListDic.Add(config, new List<int>(){int.MaxValue});//实际不参与计算
                            break;
                    }
                }
            }
            return _townBoildingListDic;
        }

        public bool InGiveUpTimer
        {
            get
            {
                // A pending give-up queue for this town means the give-up timer is running.
                return GiveUpQueue != null;
            }
        }

        public MSGQueueItemData GiveUpQueue
        {
            get
            {
                // Looked up on every read from the message queue manager by town id and the
                // GivingUpCity queue type.
                return MSGQuequeManager.Inst.GetMSGQueue(SID, MSGQueueType.GivingUpCity);
            }
        }
    }
}
