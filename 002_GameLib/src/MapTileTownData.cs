/*
 * Keeps the client-side state of one town on the world map and turns it into menus and actions.
 * The state covers its config, the holders of the inner and outer defence points, the contest
 * state and its timer, wall HP and town buildings. HandleServceData fills most of it from a server
 * ErlArray. Getters then derive the tower damage level, point flags, the name color and the action
 * menu from that state. GetTileFuncList picks the actions a player may see. UseMapTileFunction
 * runs the chosen one: it checks union, level and protection, then opens a formation, team or info
 * window and sends the network request. Level, experience, town type and unlocked buildings are
 * not stored here but read from a shared MiniMapTownData record found by config id.
 */
using UnityEngine;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Time;
using System.Collections.Generic;
using HonorCore.Config;
using System;

namespace GameLib
{
	/// <summary>
	/// A town tile on the map. It owns two defence-point records (inner and outer wall) and a cache
	/// of its town buildings, and reads its level data through config lookups on each access.
	/// </summary>
	public class MapTileTownData : MapTileData
	{
        /// <summary>
        /// Holds the first-capture record of a town: the union name, and for each of city HP and
        /// army HP the player who dealt the most and the amount. It is filled only by
        /// InitFirstOccupyData.
        /// </summary>
        public class FirstOccupyData
        {
            public string m_strUnionName;
            public string m_strPlayerName_MaxHurtCityHp;
            public int m_nMaxHurtCityHp;
            public string m_strPlayerName_MaxHurtArmyHp;
            public int m_nMaxHurtArmyHp;
        }
   
        /// <summary>
        /// Returns mapcity for every town, whatever its sprite or config.
        /// </summary>
        public override MapInfoType Type
        {
            get
            {
                return MapInfoType.mapcity;
            }
        }
        /// <summary>
        /// Lazily cached config. The config constructor sets it directly; otherwise the first
        /// Config read looks it up by InfoSid. InfoSid must therefore be set before that first
        /// read. Once cached, it is not looked up again if InfoSid changes later.
        /// </summary>
        MapAreaTownConfig config;
        public MapPatrolData mPatrolData;
        public MapAreaTownConfig Config { get { return config ?? (config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(InfoSid)); } }
        public MapTownLvConfig LvConfig
        {
            get
            {
                // Not cached: each read looks the level config up again by Lv, which itself comes
                // from the shared mini-map record. It therefore follows level changes made there.
                return ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(Lv);
            }
        }

        public MapTownLvConfig GetLvConfigByLv(int lv)
        {
            // Keeps the requested level inside 0..maxlevel before the lookup. With maxlevel 10, a
            // request for 12 reads level 10 and a request for -1 reads level 0.
            lv = Mathf.Clamp(lv, 0, Config.maxlevel);
            return ConfigManager.Instance.GetConfigFromDic<MapTownLvConfig>(lv);
        }

        public override string Name
		{
			get
			{
                return Config.name;
            }
		}

		public int TownGuardSize
		{
			get 
			{ 
                // Guard size comes from the current level config, keyed by the town's mapShowType
                // cast to TileDataType.
                return LvConfig.GetTownLvAttrValue((TileDataType)Config.mapShowType, TownLvAttrType.GuardSize); 
            }
		}

        public override int Lv
        {
            get
            {
                // The level is not stored on this object; it is always read from the shared
                // MiniMapTownData record for Config.id.
                return GetMiniMapData().Lv;
            }
        }

        public int MaxLv
        {
            get
            {
                return Config.maxlevel;
            }
        }
        public override string UIIconPath
        {
            get
            {
                // Builds the icon path from the terrain config chosen by TreeainType, using this
                // tile's spriteId to pick the image.
                return MapModel.Instance.TerrainConfigDic[TreeainType].GetQuadImagePathByShowSpriteId(spriteId).ToString();
            }
        }
        /// <summary>
        /// Both defence records are created by field initializers, before either constructor body
        /// runs. Each constructor then calls InitTown on them so they point back at this town.
        /// </summary>
        public MapTileTownDefenceData interiorDefenceData = new MapTileTownDefenceData(MapTileTownDefenceData.WallType.InWall);
        public MapTileTownDefenceData externalDefenceData = new MapTileTownDefenceData(MapTileTownDefenceData.WallType.OutWall);
        /// <summary>
        /// Cache of town buildings, keyed by building type and then by building index. Nothing in
        /// this class adds entries. A miss in GetTileBuildingDataByIndex builds a new object and
        /// hands it to MapBuildingModel instead of storing it here.
        /// </summary>
        public Dictionary<Def.TownBuildingType, Dictionary<int, MapTileTownBuildingData>> TileBuildingDataDic = new Dictionary<Def.TownBuildingType, Dictionary<int, MapTileTownBuildingData>>();
        public MapTileTownData()
        {
            interiorDefenceData.InitTown(this);
            externalDefenceData.InitTown(this);
           
        }
        /// <summary>
        /// Builds a tile straight from config, so the id, anchor coordinates and sprite are usable
        /// before any server data arrives. UVCoord[0] and UVCoord[1] are the anchor u and v.
        /// </summary>
        public MapTileTownData(MapAreaTownConfig _config)
        {
            InfoSid = _config.id;
            config = _config;
            u = _config.UVCoord[0];
            v = _config.UVCoord[1];
            spriteId = _config.mapShowType;

            interiorDefenceData.InitTown(this);
            externalDefenceData.InitTown(this);
        }
        /// <summary>
        /// Backing field for State. It only ever holds Normalcy, Protect or Fighting, because the
        /// setter folds every server value into one of these three.
        /// </summary>
        MapCityState state;
        public MapCityState State
        {
            get
            {
                return state;
            }
            // The setter maps server states onto three local ones: Normalcy and state7 become
            // Normalcy, Protect stays Protect, and the five fight-related values become Fighting.
            // Any other value leaves the state unchanged. OnMapCityFight is dispatched only on the
            // step into Fighting, so repeated fight updates from the server do not fire it again.
            set
            {
                switch (value)
                {
                    case MapCityState.Normalcy:
                    case MapCityState.state7:
                        state = MapCityState.Normalcy;
                        break;
                    case MapCityState.Protect:
                        state = MapCityState.Protect;
                        break;
                    case MapCityState.Fighting:
                    case MapCityState.Fighting2:
                    case MapCityState.WallAtk:

                    case MapCityState.EarlyFinish:
                    case MapCityState.FightFinish:

                        // 进入可争夺状态
                        if (state != MapCityState.Fighting)
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnMapCityFight, this);
                        }

                        state = MapCityState.Fighting;
                        break;
                }
            }
        }
        /// <summary>
        /// Outside a fight the towers always show Normal. During a fight the outer wall is judged
        /// while it still has HP, and the inner wall once the outer wall reaches 0. A ratio of 0.7
        /// or more gives Normal, more than 0.3 gives Damage, and anything else gives Risk. For
        /// example, outer HP 0 and inner HP 450/1000 gives 0.45, so Damage; inner HP 300/1000 gives
        /// exactly 0.3, so Risk, because the middle band excludes 0.3.
        /// </summary>
        public CityTowerDamageState NowTowerState
        {
            get
            {
                if (State != MapCityState.Fighting)
                {
                    return CityTowerDamageState.Normal;
                }
                else
                {
                    if (externalDefenceData.NowWallHp == 0)
                    {
                        float hpPercent = (float)interiorDefenceData.NowWallHp / (float)interiorDefenceData.MaxWallHp;
                        if (hpPercent >= 0.7f)
                        {
                            return CityTowerDamageState.Normal;
                        }
                        else if (hpPercent > 0.3f)
                        {
                            return CityTowerDamageState.Damage;
                        }
                        else
                        {
                            return CityTowerDamageState.Risk;
                        }
                    }
                    else
                    {
                        float hpPercent = (float)externalDefenceData.NowWallHp / (float)externalDefenceData.MaxWallHp;
                        if (hpPercent >= 0.7f)
                        {
                            return CityTowerDamageState.Normal;
                        }
                        else if (hpPercent > 0.3f)
                        {
                            return CityTowerDamageState.Damage;
                        }
                        else
                        {
                            return CityTowerDamageState.Risk;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares mapShowType with 254. GetTileFuncList uses this test to give such towns their
        /// short two-entry menu.
        /// </summary>
        public bool IsAvalongTown
        {
            get
            {
                return Config.mapShowType == 254;
            }
        }
        /// <summary>
        /// The town-level union properties below all forward to the inner defence point. The
        /// inner-point holder is therefore what IsMySociatyData, IsNpcCity and the declare-war
        /// checks treat as the town's owner.
        /// </summary>
        public IconInfo armyGroupflag
        {
            get { return interiorDefenceData.armyGroupflag; }
            set { interiorDefenceData.armyGroupflag = value; }
        }

        public string armGroupName
        {
            get { return interiorDefenceData.armGroupName; }
            set { interiorDefenceData.armGroupName = value; }
        }


        public string armGroupSimpleName
        {
            get { return interiorDefenceData.armGroupSimpleName; }
            set { interiorDefenceData.armGroupSimpleName = value; }
        }


        public string armyGroupUid
        {
            get { return interiorDefenceData.armyGroupUid; }
            set { interiorDefenceData.armyGroupUid = value; }
        }
        /// <summary>
        /// Occupier id and name, taken from the occupy block of the server data. IsCityOwner
        /// compares CityOwnerId with the player's uid.
        /// </summary>
        public string CityOwnerId;
        public string CityOwnerName;


        /// <summary>
        /// State window in server seconds. IsProtect compares stateTimeEnd with
        /// TimeKit.GetSecondTime, and HandleServceData sets the state timer length to stateTimeEnd
        /// minus stateTimeStart.
        /// </summary>
        public int stateTimeStart;
        public int stateTimeEnd;

        /// <summary>
        /// Stays null until InitFirstOccupyData receives a non-empty array. It is reset to null
        /// whenever it receives an empty or null one.
        /// </summary>
        public FirstOccupyData OccupyData { get; private set; }

        /// <summary>
        /// Tests spriteId through TileMapData.IsMapTown5x5. This is a separate check from
        /// IsAvalongTown, which reads the config's mapShowType.
        /// </summary>
        public bool IsAvalong
        {
            get
            {
                return TileMapData.IsMapTown5x5(spriteId);
            }
        }

        public TileTownBuilding_StorageData CurBuildingStorageData
        {
            get
            {
                // The storage building is always looked up at index 0. The as-cast yields null if
                // the entry found there is of another building class.
                return GetTileBuildingDataByIndex(Def.TownBuildingType.Storage, 0) as TileTownBuilding_StorageData;
            }
        }
        /// <summary>
        /// Returns the cached building for this type and index if there is one. Type None always
        /// gives null. On a miss it builds a new object: CityDefence index 0 becomes JuMa and index
        /// 1 becomes Bower, any other index keeps the default JuMa, and Storage becomes Storage. It
        /// then scans the unlocked building configs and fills ids, sprite, index, parent position
        /// and union from each config whose detail type matches; with several matches the last one
        /// wins. The result goes to MapBuildingModel.UpdateTownBuildingData and is returned, but it
        /// is not added to TileBuildingDataDic.
        /// </summary>
        public MapTileTownBuildingData GetTileBuildingDataByIndex(Def.TownBuildingType buildingType, int buildingIndex)
        {
            if (buildingType == Def.TownBuildingType.None)
            {
                return null;
            }
            MapTileTownBuildingData buildingData = null;
            if (TileBuildingDataDic.ContainsKey(buildingType) && TileBuildingDataDic[buildingType].ContainsKey(buildingIndex))
            {
                buildingData = TileBuildingDataDic[buildingType][buildingIndex];
            }
            else
            {
                // JuMa is the default detail type, so a CityDefence index other than 0 or 1 is
                // treated as JuMa when configs are matched.
                MapBuildingDetailType buildingDetailType = MapBuildingDetailType.JuMa;
                switch (buildingType)
		        {
                    case (Def.TownBuildingType.CityDefence):
                        buildingData = new TileTownBuilding_CityDefenceData();
                        switch (buildingIndex)
                        {
                            case 0:
                                buildingDetailType = MapBuildingDetailType.JuMa;
                                break;
                            case 1:
                                buildingDetailType = MapBuildingDetailType.Bower;
                                break;
                        }
                        break;
                    case (Def.TownBuildingType.Storage):
                        buildingDetailType = MapBuildingDetailType.Storage;
                        buildingData = new TileTownBuilding_StorageData();
                        break;
		        }
                Dictionary<MapBuildingConfig, List<int>> unlockconfigDic = GetMiniMapData().UnlockBuildingConfigDic;
                foreach (var kv in unlockconfigDic)
                {
                    if (buildingDetailType == kv.Key.MapBuildingDetailType)
                    {
                        buildingData.InfoSid = kv.Key.id;
                        buildingData.spriteId = (byte)kv.Key.SpriteId;
                        buildingData.BuildingIndex = buildingIndex;
                        buildingData.ParentTownUVPos = GetPosInt;
                        buildingData.SocUid = buildingData.ParenTileTownData.GetMiniMapData().SociatyUid;
                        // Every newly built building starts in the Idle state, even if a matching
                        // config was found.
                        buildingData.BuildingServceState = MapBuildingState.Idle;
                    }
                }
                MapBuildingModel.Instance.UpdateTownBuildingData(buildingData);

            }
            return buildingData;
            
        }
        
        /// <summary>
        /// Works out the experience still needed for the current level, asks the level config for
        /// the resource cost of that experience, and checks every cost against the storage
        /// building's stock. Each ResType is first mapped to a storage goods type. Example: level
        /// experience 1000 and current experience 600 give needExp 400. The method returns false at
        /// the first resource that is short, and true when all are covered or the cost is empty.
        /// </summary>
        public bool IsCanUpgrade_Resource()
        {
            int needExp = GetMiniMapData().GetExpByLv(Lv) - GetMiniMapData().Exp;
            Dictionary<ResType, long> needRes = LvConfig.GetUpgradeResCost(GetMiniMapData().TownType, needExp);
            foreach (var kv in needRes)
            {
                if (kv.Value > CurBuildingStorageData.CurStorageResNumDic[MapBuildingModel.Instance.GetTownStorageGoodsType(kv.Key)])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Both conditions must hold: the state is Protect, and the current server second has not
        /// passed stateTimeEnd. A Protect state whose end time passes after loading therefore stops
        /// protecting without a new server update.
        /// </summary>
        public bool IsProtect()
        {
            if (State != MapCityState.Protect)
                return false;
            return TimeKit.GetSecondTime() <= stateTimeEnd;
        }

        /// <summary>
        /// Barracks count, checked against the level's BarracksCapacity before a transport. This
        /// class reads it but never assigns it.
        /// </summary>
        public int BarracksNum
        {
            get;
            set;
        }
        /// <summary>
        /// A town counts as an NPC town when the inner-point holder uid is null, empty or the
        /// string "0".
        /// </summary>
        public bool IsNpcCity()
        {
            return string.IsNullOrEmpty(armyGroupUid) || armyGroupUid.Equals("0");
        }
        public MiniMapTownData GetMiniMapData()
        {
            // Shared town record keyed by Config.id. Lv, Exp, TownType and UnlockBuildingConfigDic
            // all come from it, and HandleServceData writes Exp back into it.
            return MapTownModel.Instance.TownDataS[Config.id];
        }
        
        /// <summary>
        /// Clears any previous record first, so a null or empty array leaves OccupyData null. A
        /// non-empty array is read by fixed position: union name, top city-HP player, that amount,
        /// top army-HP player, that amount. The two amounts are parsed with Str2Int.
        /// </summary>
        public void InitFirstOccupyData(ErlArray arr)
        {
            OccupyData = null;
            if (arr == null || arr.Value.Length == 0)
            {
                return;
            }
            OccupyData = new FirstOccupyData();
            OccupyData.m_strUnionName = arr.Value[0].GetValueString();
            OccupyData.m_strPlayerName_MaxHurtCityHp = arr.Value[1].GetValueString();
            OccupyData.m_nMaxHurtCityHp = StringUtils.Str2Int(arr.Value[2].GetValueString());
            OccupyData.m_strPlayerName_MaxHurtArmyHp = arr.Value[3].GetValueString();
            OccupyData.m_nMaxHurtArmyHp = StringUtils.Str2Int(arr.Value[4].GetValueString());
        }

       

        /// <summary>
        /// Only a town whose inner point is held by the player's own union gets the first color.
        /// NPC towns and towns held by other unions share the second color.
        /// </summary>
        public Color32 GetNameColor()
        {
            if (!IsNpcCity())
            {
                if (IsMySociatyData)
                {
                    return new Color32(112, 247, 141, 255);
                }
                else
                {
                    return new Color32(250, 78, 78, 255);
                }
            }
            else
            {
                return new Color32(250, 78, 78, 255);
            }
        }
        
        /// <summary>
        /// A town covers Config.type by Config.type tiles, counted from its anchor with u rising
        /// and v falling. Example: type 3 with anchor (10, 20) yields u 10..12 crossed with v
        /// 20..18, nine keys in all, with v changing fastest. A null config gives an empty list.
        /// </summary>
        public static List<string> GetCityAllPos(MapAreaTownConfig Config)
        {
            List<string> pos = new List<string>();
            if (Config == null)
                return pos;
            for (int i = 0; i < Config.type; i++)
            {
                for (int j = 0; j < Config.type; j++)
                {
                    pos.Add(MapUtils.UVToInt(Config.UVCoord[0] + i, Config.UVCoord[1] - j).ToString());
                }
            }
            return pos;
        }
        /// <summary>
        /// Replaces the inner point's holder uid, name and short name. The flag icon is left as it
        /// was.
        /// </summary>
        public void UpdateCityPointData(string _armyGroupUid, string _armyName, string _armySimpleName)
        {

            interiorDefenceData.armGroupName = _armyName;
            interiorDefenceData.armyGroupUid = _armyGroupUid;
            interiorDefenceData.armGroupSimpleName = _armySimpleName;
        }
        /// <summary>
        /// Same as UpdateCityPointData, but for the outer defence point.
        /// </summary>
        public void UpdateCityExternalPointData(string _armyGroupUid, string _armyName, string _armySimpleName)
        {
            externalDefenceData.armGroupName = _armyName;
            externalDefenceData.armyGroupUid = _armyGroupUid;
            externalDefenceData.armGroupSimpleName = _armySimpleName;
        }
        /// <summary>
        /// Returns null when no army sits at the outer point. It returns "ArmyFlag_2" when the
        /// outer holder is the player's union, and "ArmyFlag_1" for another holder only while the
        /// town is Fighting. In every other case it returns an empty string, so callers see three
        /// distinct outcomes: null, empty and a name.
        /// </summary>
        public string GetPointExternalFlagName()
        {
            string flagName = string.Empty;
            if (externalDefenceData.CityPiontArmyNum == 0)
            {
                return null;
            }
            else
            {
                if (ExternalTownIsMySociatyrData)
                {
                    flagName = "ArmyFlag_2";
                }
                else
                {
                    if (State == MapCityState.Fighting)
                    {
                        flagName = "ArmyFlag_1";
                    }
                }
            }
            return flagName;
        }
        /// <summary>
        /// Mirrors GetPointExternalFlagName for the inner point, using "ArmyFlag_4" for the
        /// player's own union.
        /// </summary>
        public string GetPointInteriorFlagName()
        {
            string flagName = string.Empty;
            if (interiorDefenceData.CityPiontArmyNum == 0)
            {
                return null;
            }
            else
            {
                if (InteriorTownIsMySociatyData)
                {
                    flagName = "ArmyFlag_4";
                }
                else
                {
                    if (State == MapCityState.Fighting)
                    {
                        flagName = "ArmyFlag_1";
                    }
                }
            }
            return flagName;
        }

        /// <summary>
        /// Parses one town record. arr[0] is the config id and arr[1] is the data array, read by
        /// position. Inside the data array: [1] is the inner point (uid, flag, name, short name),
        /// [2] is the outer point (the same fields, with the short name optional), [3] is the
        /// occupier (id, name), [4] is the state (state, start, end), [5] is experience, [6] is
        /// army counts, [7] is wall HP, and [8] is the abandon time. InfoSid is set before Config
        /// is first read here, so the lazy lookup uses the new id unless a config was already
        /// cached.
        /// </summary>
        public override void HandleServceData(ErlArray arr)
        {
          InfoSid = StringUtils.Str2Long(arr.Value[0].GetValueString());
          u = Config.UVCoord[0];
          v = Config.UVCoord[1];
          spriteId = Config.mapShowType;

          // A new patrol data object replaces the previous one on every refresh. GetVisitAward
          // works on whichever object is current when it is called.
          mPatrolData = new MapPatrolData(Config,this);


          ErlArray data = arr.Value[1] as ErlArray;
      
          ErlArray mainCityData = data.Value[1] as ErlArray;
          interiorDefenceData.armyGroupUid = mainCityData.Value[0].GetValueString();
          interiorDefenceData.armyGroupflag = new IconInfo(StringUtils.Str2Long(mainCityData.Value[1].GetValueString()));
          interiorDefenceData.armGroupName = mainCityData.Value[2].GetValueString();
          interiorDefenceData.armGroupSimpleName = mainCityData.Value[3].GetValueString();

          ErlArray outerData = data.Value[2] as ErlArray;
          externalDefenceData.armyGroupUid = outerData.Value[0].GetValueString();
          externalDefenceData.armyGroupflag = new IconInfo(StringUtils.Str2Long(outerData.Value[1].GetValueString()));
          externalDefenceData.armGroupName = outerData.Value[2].GetValueString();
          // The outer short name is optional in the record. When it is absent, the previous value
          // is kept rather than cleared.
          if (outerData.Value.Length > 3)
          {
              externalDefenceData.armGroupSimpleName = outerData.Value[3].GetValueString();
          }

          ErlArray byOccupy = data.Value[3] as ErlArray;
          CityOwnerId = byOccupy.Value[0].GetValueString();
          CityOwnerName = byOccupy.Value[1].GetValueString();

          ErlArray stateData = data.Value[4] as ErlArray;
          // Assigning through the State property, not the field, applies the three-way state
          // mapping and may dispatch OnMapCityFight.
          State = (MapCityState)StringUtils.Str2Int(stateData.Value[0].GetValueString());
          stateTimeStart = StringUtils.Str2Int(stateData.Value[1].GetValueString());
          stateTimeEnd = StringUtils.Str2Int(stateData.Value[2].GetValueString());

          
           // Experience is written into the shared mini-map record, which Lv and
           // IsCanUpgrade_Resource read from.
           GetMiniMapData().Exp = StringUtils.Str2Int(data.Value[5].GetValueString());
         
           ErlArray mainArmyNum = data.Value[6] as ErlArray;
           // In the army-count block and in the HP block, the outer point comes first and the
           // inner point second. This is the reverse of data[1] and data[2], where the inner point
           // comes first.
           externalDefenceData.CityPiontArmyNum = StringUtils.Str2Int(mainArmyNum.Value[0].GetValueString());
           interiorDefenceData.CityPiontArmyNum = StringUtils.Str2Int(mainArmyNum.Value[1].GetValueString());

           ErlArray hpArr = data.Value[7] as ErlArray;
           externalDefenceData.MaxWallHp = StringUtils.Str2Int(hpArr.Value[0].GetValueString());
           externalDefenceData.NowWallHp = StringUtils.Str2Int(hpArr.Value[1].GetValueString());
           interiorDefenceData.MaxWallHp = StringUtils.Str2Int(hpArr.Value[2].GetValueString());
           interiorDefenceData.NowWallHp = StringUtils.Str2Int(hpArr.Value[3].GetValueString());

            // The abandon time is reported together with this town's id and the inner-point holder
            // uid read above.
            int robotAbandonTime = StringUtils.Str2Int(data.Value[8].GetValueString());
            MapModel.Instance.UpdateMapCityAbandonTime(InfoSid, mainCityData.Value[0].GetValueString(), robotAbandonTime);
            // A state timer keyed by the MapCityState queue type and this tile's position. Its
            // length is stateTimeEnd minus stateTimeStart; for example, start 1000 and end 1600
            // give 600 seconds. When it runs out, TimeOverDo tells the server through
            // MapCityFightingOver, passing this config id and 1, and ignores the reply.
            MSGQueueItemData msgItem = new MSGQueueItemData();
            msgItem.QueueType = MSGQueueType.MapCityState;
            msgItem.SID = GetPosInt;
            msgItem.StartTime = stateTimeStart;
            msgItem.NeedTime = stateTimeEnd - msgItem.StartTime;
            msgItem.Arg = this;
            msgItem.TimeOverDo = () =>
            {
                GameNetBase.getNet<MapNet>().MapCityFightingOver(Config.id, 1, (_obj) =>
                {
                });
            };
            // With time left, the queue entry for this position is updated in place if one exists,
            // and added otherwise. With no time left, an expired Protect state is dropped to
            // Normalcy here on the client.
            if (msgItem.NeedTime > 0)
            {
                if (!MSGQuequeManager.Inst.UpdateMSGQueueData(msgItem.QueueType, msgItem.SID, msgItem))
                {
                    MSGQuequeManager.Inst.AddToMSGQueue(msgItem);
                }
            }
            else
            {
                if (State == MapCityState.Protect)
                {
                    State = MapCityState.Normalcy;
                }
            }

            // Every MapCityRefreshArmy entry is removed from the queue, whichever town it belongs
            // to.
            MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.MapCityRefreshArmy);
        }
        /// <summary>
        /// Builds the action menu. Towns that pass IsAvalongTown get only the explain and view
        /// entries. All other towns start with the info entry and then branch on who holds each
        /// wall. If the player's union holds the inner point, the menu offers an outer attack (plus
        /// an outer rally) when the outer point is not theirs, and a garrison when it is; recall,
        /// buildings, tasks and, outside a fight, transport follow. Otherwise a held outer point
        /// allows an inner attack, a garrison, recall and an inner rally, while an unheld one
        /// allows only an outer attack and an outer rally.
        /// </summary>
        public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
        {

            string posStr = MapUtils.UVToStr(_u, _v);
            List<PlayerMapFunc> list = new List<PlayerMapFunc>();
            if (!IsAvalongTown)
            {
                bool IsMySociaty = IsMySociatyData;
                bool IsExternalMySociatyData = ExternalTownIsMySociatyrData;

                // doTeam is fixed to true, so whether a rally entry is added depends only on
                // Config.IsTeamAttack.
                bool doTeam = true;

                list.Add(PlayerMapFunc.ChengChiInfo_Check);

                if (IsMySociaty)
                {
                    if (!IsExternalMySociatyData)
                    {
                        list.Add(PlayerMapFunc.GongJiExternalChengChi);
                        if (Config.IsTeamAttack && doTeam)
                        {
                            list.Add(PlayerMapFunc.JiJieWaiCheng);
                        }
                    }
                    else
                    {
                        list.Add(PlayerMapFunc.ZhuFangChengChi);
                    }


                    if (TownHaveMyDefencer())
                    {
                        list.Add(PlayerMapFunc.ChengChiZhaohui);
                    }
                    // The building-selection entry appears only when the shared record has at
                    // least one unlocked building config.
                    if (GetMiniMapData().UnlockBuildingConfigDic != null && GetMiniMapData().UnlockBuildingConfigDic.Count > 0)
                    {
                        list.Add(PlayerMapFunc.XuanZe_DiTuJianZhu);
                    }
                    list.Add(PlayerMapFunc.ChengChiRenWu);

                    if (State != MapCityState.Fighting)
                    {
                        list.Add(PlayerMapFunc.YunBing);
                    }
                }
                else
                {
                    if (IsExternalMySociatyData)
                    {
                        list.Add(PlayerMapFunc.GongJiInteriorChengChi);

                        list.Add(PlayerMapFunc.ZhuFangChengChi);

                        if (TownHaveMyDefencer())
                        {
                            list.Add(PlayerMapFunc.ChengChiZhaohui);
                        }

                        if (Config.IsTeamAttack && doTeam)
                        {
                            list.Add(PlayerMapFunc.JiJieNeiCheng);
                        }
                    }
                    else
                    {
                        list.Add(PlayerMapFunc.GongJiExternalChengChi);

                        if (Config.IsTeamAttack && doTeam)
                        {
                            list.Add(PlayerMapFunc.JiJieWaiCheng);
                        }
                    }


                    // Declare-war is offered only when the inner point has a real holder (not
                    // empty and not "0"), the player has a union, and the player's position holds
                    // the SociatyFight permission.
                    if (!string.IsNullOrEmpty(armyGroupUid)
                        && !armyGroupUid.Equals("0")
                        && SociatySystemModel.Inst.HasSociaty()
                        && SociatySystemModel.Inst.MySociatyData.StatusCheck(
                            SociatySystemModel.Inst.MySelf.Position,
                            SociatyPermissionsType.SociatyFight))
                    {
                        list.Add(PlayerMapFunc.DeclareWar);
                    }
                }
            }
            else
            {
                list.Add(PlayerMapFunc.AwalongTownExplain);
                list.Add(PlayerMapFunc.ChaKan);
                return list;
            }
            

            return list;
        }
        /// <summary>
        /// Asks the menu manager for armies at the town anchor that are in the Mapcity_Defense or
        /// Patrol state. It returns true as soon as one belongs to the current player's uid, and
        /// false for a null or empty result.
        /// </summary>
        bool TownHaveMyDefencer()
        {
            MapFuncMenuManage func = MapFuncMenuManage.Inst;
            MapArmyData mineData = null;
            string pos = GetCityPosStr();
            List<FormationState> list = new List<FormationState>();
            list.Add(FormationState.Mapcity_Defense);
            list.Add(FormationState.Patrol);
            List<MapArmyData> mineList = func.GetMineArmyData(pos, list);
            if (mineList == null)
            {
                return false;
            }
            for (int i = 0; i < mineList.Count; i++)
            {
                mineData = mineList[i];
                if (mineData.userUid != null && mineData.userUid.Equals(PlayerModel.Inst.Uid))
                {
                    return true;
                }
            }

            return false;

        }


        /// <summary>
        /// Runs one menu action. It returns false after showing a tip when a precondition fails,
        /// and true otherwise, including for actions that only open a window or do nothing here. cb
        /// is the callback the formation window calls with the chosen formation index.
        /// </summary>
        public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, params object[] args)
        {
            #region 选择部队回调

            CallBack<int> cb = null;

            #endregion

            switch (type)
            {
                // Garrison and the two attack actions. Before opening the formation window it
                // checks that the player has a union and that the union level is at least
                // atkArmyGroupLv. For attacks it also checks CanAtkMainCity and IsProtect. The
                // chain that runs after a formation is picked is cb, then checkProtect, then
                // netAction.
                case PlayerMapFunc.ZhuFangChengChi:
                case PlayerMapFunc.GongJiInteriorChengChi:
                case PlayerMapFunc.GongJiExternalChengChi:
                    {
                        if (!SociatySystemModel.Inst.HasSociaty())
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip1"), 0.5f);
                            return false;
                        }

                        //检查公会城池等级是否可以攻击
                        int limitSociatyLevel = Config.atkArmyGroupLv;
                        if (SociatySystemModel.Inst.MySociatyData.Level < limitSociatyLevel)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip2", limitSociatyLevel), 0.5f);
                            return false;
                        }

                        //检查是不是保护点状态
                        if (type != PlayerMapFunc.ZhuFangChengChi)
                        {
                            if (!MapTownModel.Instance.CanAtkMainCity(this))
                            {
                                return false;
                            }

                            if (IsProtect())
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip2"), 0.5f);
                                return false;
                            }
                        }

                        // netAction runs after a formation is picked and repeats the union and
                        // protection checks, because the state may have changed while the window
                        // was open. The attack recheck is skipped when the inner point belongs to
                        // the player's union. A formation already defending a city leaves through
                        // ArmyInToFightOut; any other formation marches through ArmyToMapCity. On
                        // success both paths close the window, end the player's own protection for
                        // attacks only, and mark the formation March.
                        System.Action<int> netAction = (formationIndex) =>
                        {
                            if (!SociatySystemModel.Inst.HasSociaty())
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip1"), 0.5f);
                                return;
                            }

                            //检查是不是保护点状态
                            if (type != PlayerMapFunc.ZhuFangChengChi && !IsMySociatyData)
                            {
                                if (!MapTownModel.Instance.CanAtkMainCity(this))
                                {
                                    return;
                                }

                                if (IsProtect())
                                {
                                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip2"), 0.5f);
                                    return;
                                }
                            }

                            FormationData fData = FormationManager.Instance.FormationDic[formationIndex];
                            if (fData.CurrentState == FormationState.Mapcity_Defense)
                            {
                                GameNetBase.getNet<MapNet>().ArmyInToFightOut(formationIndex, GetCityPosInt().ToString(), () =>
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                    if (type != PlayerMapFunc.ZhuFangChengChi)
                                    {
                                        PlayerModel.Inst.QuiteProtectedState();
                                    }
                                    FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                                });
                            }
                            else
                            {
                                GameNetBase.getNet<MapNet>().ArmyToMapCity(formationIndex, GetCityPosInt().ToString(), type, (msg) =>
                            {
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                if (type != PlayerMapFunc.ZhuFangChengChi)
                                {
                                    PlayerModel.Inst.QuiteProtectedState();

                                }
                                FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                            });
                            }

                        };
                        // When the player is under protection and the target town is not their
                        // union's, the move goes through CheckMineProtect first, and the menu is
                        // hidden after netAction runs. Otherwise netAction runs directly.
                        System.Action<int> checkProtect = (formationIndex) =>
                            {

                                if (PlayerModel.Inst.CheckIsProtectedState() && !IsMySociatyData)
                                {
                                    MapFuncMenuManage.Inst.CheckMineProtect(() =>
                                    {
                                        return !IsMySociatyData;
                                    }, () =>
                                    {
                                        netAction(formationIndex);
                                        MapFuncMenuManage.Inst.HideFuncMenu(true, true);
                                    });
                                }
                                else
                                {
                                    netAction(formationIndex);
                                }
                            };

                        // Runs the formation state check first, then the city-count limit. If the
                        // union already holds its maximum number of cities, an attack on a town
                        // whose Config.type is not 4 asks for confirmation before checkProtect;
                        // garrisons skip this step. Example: MaxCityCount 3 and cityCount 3 with
                        // an attack on a type-3 town shows the confirmation first.
                        cb = (formationIndex) =>
                        {
                            FormationData startBattleFormationData = FormationManager.Instance.FormationDic[formationIndex];
                            MapFuncMenuManage.Inst.ForamtionStateCheck(startBattleFormationData, type, () =>
                            {

                                int cityCount = SociatySystemModel.Inst.MySociatyData.MaxCityCount;
                                int nowCount = SociatySystemModel.Inst.MySociatyData.cityCount;
                                if (nowCount >= cityCount && type != PlayerMapFunc.ZhuFangChengChi && Config.type != 4)
                                {
                                    PopViewManager.Instance.ShowConfirmView(Lang.get("Map_City_Tip3"), "", "", (obj) =>
                                    {
                                        checkProtect(formationIndex);
                                    });
                                }
                                else
                                {
                                    checkProtect(formationIndex);
                                }
                            }, this);


                        };

                        //如果是自己的联盟，那么提示是否要攻击
                        if (!string.IsNullOrEmpty(armyGroupUid) && SociatyAllyModel.Instance.IsMember(armyGroupUid))
                        {
                            // When the inner holder is an allied union, the formation window opens
                            // only after the player confirms. The break then skips the
                            // unconditional OpenUI below.
                            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip26"), Lang.get("Common_Title"), "", (args2) =>
                            {
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, args: new object[]
                                {  
                                    FormationShowViewType.SelectFormationWindow,
                                    OpenSelectFormationType.GoToBattle,cb,
                                    this,
                                    mapView,
                                    type
                                });
                            });
                            break;
                        }
                        // The formation window reads its arguments by position: view type, open
                        // type, the callback, this town, the map view and the action type.
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, args: new object[]
                                {  
                                    FormationShowViewType.SelectFormationWindow,
                                    OpenSelectFormationType.GoToBattle,cb,
                                    this, mapView,
                                    type
                                });
                        break;
                    }
                // Team rallies. type is never ZhuFangChengChi in this case, so the CanAtkMainCity
                // and IsProtect checks below always run. After those checks and the ally
                // confirmation, control passes to TeamAttack.
                case PlayerMapFunc.JiJieWaiCheng:
                case PlayerMapFunc.JiJieNeiCheng:
                    {
                        if (!SociatySystemModel.Inst.HasSociaty())
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip1"), 0.5f);
                            return false;
                        }

                        //检查公会城池等级是否可以攻击
                        int limitSociatyLevel = Config.atkArmyGroupLv;
                        if (SociatySystemModel.Inst.MySociatyData.Level < limitSociatyLevel)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip2", limitSociatyLevel), 0.5f);
                            return false;
                        }

                        //检查是不是保护点状态
                        if (type != PlayerMapFunc.ZhuFangChengChi)
                        {
                            if (!MapTownModel.Instance.CanAtkMainCity(this))
                            {
                                return false;
                            }

                            if (IsProtect())
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip2"), 0.5f);
                                return false;
                            }
                        }

                        //如果是自己的联盟，那么提示是否要攻击
                        if (!string.IsNullOrEmpty(armyGroupUid) && SociatyAllyModel.Instance.IsMember(armyGroupUid))
                        {
                            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip26"), Lang.get("Common_Title"), "", (args2) =>
                            {
                                TeamAttack(type);
                            });
                            break;
                        }
                        TeamAttack(type);
                        break;
                    }
                case PlayerMapFunc.FenXiangZuoBiao://分享坐标
                    break;
                case PlayerMapFunc.JingRuZhuCheng://进入主城
                    break;
                case PlayerMapFunc.ZhuFangZhaoHui://主防招回
                    break;
                case PlayerMapFunc.ChaKan:
                    // Refreshes this town's defender data from the server first, and opens the
                    // view window only when the reply arrives.
                    UpdataDefencerArmy(() =>
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.AvalongLookWindow, args: this);
                    });
                    break;
                case PlayerMapFunc.CaiJiZhaoHui://采集招回
                    break;
                case PlayerMapFunc.ChengChiZhaohui://城池招回
                    // Shows a tip and stops when the player has no defender here. Otherwise it
                    // gathers the armySid of every army the menu manager returns for the anchor in
                    // the Defense or Patrol state. Unlike TownHaveMyDefencer, this loop applies no
                    // uid filter to those armies.
                    if (!TownHaveMyDefencer())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_8"), 0.5f);
                        break;
                    }
                    MapFuncMenuManage func = MapFuncMenuManage.Inst;
                    string pos = GetCityPosStr();
                    List<int> ids = new List<int>();
                    List<FormationState> list = new List<FormationState>();
                    list.Add(FormationState.Mapcity_Defense);
                    list.Add(FormationState.Patrol);
                    List<MapArmyData> mineList = func.GetMineArmyData(pos, list);
                    for (int i = 0; i < mineList.Count; i++)
                    {
                        ids.Add(mineList[i].armySid);
                    }
                    // GetVisitAward is handed to the recall view as its per-formation callback, so
                    // patrol rewards can be fetched before a recall.
                    FormationRecallModel.Instance.ShowPosRecallView(ids,
                        MapModel.Instance.RecallFormation_CityDefence,
                        MapModel.Instance.myCityMapPos,
                        new Vector2(u, v),
                        GetVisitAward);
                    break;
                // Without a union, nothing happens and no tip is shown. Otherwise the send-fight
                // window opens with the inner holder's uid.
                case PlayerMapFunc.DeclareWar:
                    if (!SociatySystemModel.Inst.HasSociaty())
                    {
                        break;
                    }
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatySendFight, args: new object[]{ armyGroupUid });
                    break;
                // Refreshes the defender data, then fetches the look time, and only then opens the
                // town task window in Patrol mode.
                case PlayerMapFunc.ChengChiRenWu:
                    UpdataDefencerArmy(() =>
                    {
                        GameNetBase.getNet<MapNet>().GetLookTime(() =>
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownTaskWindow, args: new object[] { this, MapTownTaskWindow.ShowType.Patrol,mapView });
                        });
                    });
                    break;
                case PlayerMapFunc.XuanZe_DiTuJianZhu:
                    if (!SociatySystemModel.Inst.HasSociaty())
                    {
                        break;
                    }
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownBuildingInfoWindow, args: new object[] { mapView, this });
                    break;
                // Refreshes the defender data, then opens the team window with this town and its
                // anchor position string.
                case PlayerMapFunc.ChengChiInfo_Check:
                    UpdataDefencerArmy(() =>
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownTeamWindow, args: new object[] { this, GetCityPosStr() });
                    });

                    break;
                case PlayerMapFunc.AwalongTownExplain:
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.AvalongExplanWindow);
                    break;
                case PlayerMapFunc.JiJieChaKan:
                    break;
                // Transport. The checks run in this order: assembly open, union present,
                // transports left, idle soldiers left, town not fighting, barracks below capacity.
                // The first failure shows its tip and returns false, except a closed assembly,
                // which breaks and returns true.
                case PlayerMapFunc.YunBing:
                    if (!WarHallModel.Inst.IsOpenAssembly)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip18"), 0.5f);
                        break;
                    }
                    if (!SociatySystemModel.Inst.HasSociaty())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip1"), 0.5f);
                        return false;
                    }
                    // Defined before the checks below but used only if they all pass. On server
                    // success it takes SelectNum from the idle soldiers and adds it to both
                    // transport totals. For example, SelectNum 500 with 2000 idle soldiers leaves
                    // 1500. It then marks the formation TransPort with that count and ends the
                    // player's protection if it is active.
                    cb = (formationIndex) =>
                    {
                        FormationData fData = FormationManager.Instance.FormationDic[formationIndex];

                        MapFuncMenuManage.Inst.ForamtionStateCheck(fData, type, () =>
                        {
                            // SelectNum is read when the formation state check passes, not when
                            // the window opened, so the sent amount and the local counters use the
                            // same value.
                            int SelectNum = WarHallModel.Inst.SelectNum;
                            GameNetBase.getNet<MapNet>().TransportSoldiers(GetPosInt.ToString(), formationIndex, 2, SelectNum, (msg) =>
                            {
                                DrillGroundModel.Inst.Data.IdleSoldierCount -= SelectNum;
                                WarHallModel.Inst.Data.TransportTotalNum += SelectNum;
                                WarHallModel.Inst.Data.CurTransportNum += SelectNum;
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.TransPort);
                                FormationManager.Instance.FormationDic[formationIndex].TransportSolderNum = SelectNum;
                                if (PlayerModel.Inst.CheckIsProtectedState())
                                {
                                    PlayerModel.Inst.QuiteProtectedState();
                                }
                            });

                        }, null);
                    };
                    //没运输次数了，提示已经没有运输次数了
                    if (WarHallModel.Inst.TransportLeftNum <= 0)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip15"), 0.5f);
                        return false;
                    }
                    //没有空闲的部队可供运输了，提示去募兵所那边招兵
                    if (DrillGroundModel.Inst.Data.IdleSoldierCount <= 0)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip16"), 0.5f);
                        return false;
                    }
                    //如果正在争夺，没办法运输
                    if (State == MapCityState.Fighting || State == MapCityState.Fighting2)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip13"), 0.5f);
                        return false;
                    }
                    // The barracks must be strictly below the level's BarracksCapacity for the
                    // town type. With a capacity of 5, a BarracksNum of 5 already refuses the
                    // transport.
                    if (BarracksNum >= LvConfig.GetTownLvAttrValue(GetMiniMapData().TownType, TownLvAttrType.BarracksCapacity))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip14"), 0.5f);
                        return false;
                    }
                    //处于保护的话，要提示：确定退出保护状态去运输吗？
                    if (PlayerModel.Inst.CheckIsProtectedState())
                    {
                        // A protected player confirms first. The protection itself is ended only
                        // in the success callback of cb, once the transport request has gone
                        // through.
                        PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Func_Tip17"), Lang.get("Common_Title"), "", (_param) =>
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, args: new object[]{
                        	FormationShowViewType.SelectFormationWindow,
                        	OpenSelectFormationType.TransportSolder,
                        	cb,
                        	this,
                            mapView,
                            MapFuncMenuManage.Inst.GetFuncNameWithType(type)
                        });
                        });
                    }
                    else
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, args: new object[]{
                        	FormationShowViewType.SelectFormationWindow,
                        	OpenSelectFormationType.TransportSolder,
                        	cb,
                        	this,
                            mapView,
                            MapFuncMenuManage.Inst.GetFuncNameWithType(type)
                        });
                    }

                    return true;
                default:
                    break;
            }
            return true;

        }
        /// <summary>
        /// For a patrolling formation, it asks the server through MapExploreCheck and stores the
        /// returned event, player and award lists in the patrol data. It then reports a message
        /// built from the hero card experience pool. A defending formation gets an empty message at
        /// once. Any other formation state never calls _call.
        /// </summary>
        public void GetVisitAward(int formationId, CallBack<string> _call)
        {
            MapPatrolData data = this.mPatrolData;
            // data holds the patrol object current at call time, so a later HandleServceData that
            // replaces mPatrolData does not redirect this reply.
            if (FormationData.CheckFormationState(formationId, FormationState.Patrol))
            {
                GameNetBase.getNet<MapNet>().MapExploreCheck(InfoSid, formationId, PlayerModel.Inst.Uid, 1, (eventList, playerList, costList, awardList) =>
                {
                    data.eventList = eventList;
                    data.playerArmyList = playerList;
                    data.nowGetAwardList = awardList;
                    if (_call != null)
                    {
                        string msg = Lang.get("MapTownTeamPatrol_Desc_3", data.GetAwardInHeroCardExpPool());
                        _call(msg);
                    }
                });
            }
            else if (FormationData.CheckFormationState(formationId, FormationState.Mapcity_Defense))
            {
                if (_call != null)
                {
                    _call("");
                }
            }
        }
        /// <summary>
        /// Compares the player's union uid with the inner-point holder uid. It is false whenever
        /// the player has no union.
        /// </summary>
        public override bool IsMySociatyData
        {
            get
            {
                if (SociatySystemModel.Inst.HasSociaty() == false)
                {
                    return false;
                }
                return SociatySystemModel.Inst.MySociatyData.Uid == armyGroupUid;
            }
        }
        /// <summary>
        /// Same comparison as IsMySociatyData, made explicitly against the inner defence point.
        /// </summary>
        public bool InteriorTownIsMySociatyData
        {
            get
            {
                if (SociatySystemModel.Inst.HasSociaty() == false)
                {
                    return false;
                }
                return SociatySystemModel.Inst.MySociatyData.Uid == interiorDefenceData.armyGroupUid;
            }
        }
        /// <summary>
        /// Same comparison as IsMySociatyData, made against the outer defence point's holder.
        /// </summary>
        public bool ExternalTownIsMySociatyrData
        {
            get
            {
                if (SociatySystemModel.Inst.HasSociaty() == false)
                {
                    return false;
                }
                return SociatySystemModel.Inst.MySociatyData.Uid == externalDefenceData.armyGroupUid;
            }
        }    
        public bool IsCityOwner()//是否是帮主或者城池拥有者
        {
            // Either test is enough: the player is the recorded occupier, or the player's union
            // position value is 0 or less.
            return CityOwnerId == PlayerModel.Inst.Uid || SociatySystemModel.Inst.MySelf.Position <= 0;
        }
        /// <summary>
        /// Sums the level's defence limit and patrol limit for this town. Example: a defence limit
        /// of 4 and a patrol limit of 2 give 6.
        /// </summary>
        public int GetGarrisonAndPatrolMaxNum()
        {
            int garrisonAndPatrolTotalNum = 0;

            garrisonAndPatrolTotalNum = LvConfig.GetTownLvAttrValue((TileDataType)Config.mapShowType, TownLvAttrType.DefenceLimitNum) + GetMaxNumPatrol();
            return garrisonAndPatrolTotalNum;
        }
        public int GetMaxNumPatrol()
        {
            return LvConfig.GetTownLvAttrValue((TileDataType)Config.mapShowType, TownLvAttrType.PatrolLimitNum);
        }
        public int GetMaxNumDefencer()
        {
            return LvConfig.GetTownLvAttrValue((TileDataType)Config.mapShowType, TownLvAttrType.DefenceLimitNum);
        }
        /// <summary>
        /// Reads the NPC single fight value for this town's map show type from the current level
        /// config.
        /// </summary>
        public int GetNpcTroopsNum()
        {
            return LvConfig.GetTownLvAttrValue((TileDataType)Config.mapShowType, TownLvAttrType.NpcSingleFightValue);
        }

        /// <summary>
        /// Always taken from the config anchor, not from the u and v fields, although
        /// HandleServceData sets those fields to the same values.
        /// </summary>
        public Vector2 GetCityPos()
        {
            return new Vector2(Config.UVCoord[0], Config.UVCoord[1]);
        }

        public string GetCityPosStr()
        {
            return MapUtils.UVToStr(Config.UVCoord[0], Config.UVCoord[1]);
        }
        public int GetCityPosInt()
        {
            return MapUtils.UVToInt(Config.UVCoord[0], Config.UVCoord[1]);
        }
        /// <summary>
        /// Gets the player's army ids at the anchor in the given state and sorts that list in
        /// place, ascending.
        /// </summary>
        public List<int> GetCityArmyByFormationState(FormationState state)
        {
            List<int> list = MapFuncMenuManage.Inst.GetMineArmyIds(GetCityPosStr(), state);
            list.Sort((int a, int b) =>
            {
                return a.CompareTo(b);
            });
            return list;
        }

        /// <summary>
        /// Requests fresh city info by InfoSid and anchor, and lets MapNet.HandleMapCityInfo parse
        /// the reply into town data. The optional callback runs only after the reply arrives, so
        /// callers put their window-opening code inside it.
        /// </summary>
        public void UpdataDefencerArmy(CallBack call = null)
        {
            GameNetBase.getNet<MapNet>().GetMapCityInfo(InfoSid, GetCityPosStr(), (obj) =>
            {
                MapTileTownData data = MapNet.HandleMapCityInfo(Config, obj as ErlArray);
                if (call != null)
                {
                    call();
                }
            });
        }

        /// <summary>
        /// Counts every inner-point army entry against the combined limit and the patrolling
        /// entries against the patrol limit, then returns the smaller remainder. Example: limits 4
        /// + 2 = 6, with 5 entries of which 1 patrols, give 6 - 5 = 1 and 2 - 1 = 1, so 1. The
        /// result can be negative when the entries exceed a limit.
        /// </summary>
        public int GetTownAblePatrolNum()
        {
            int garrisonNum = interiorDefenceData.userArmyInfo.Count;
            int garrisonLeftNum = GetGarrisonAndPatrolMaxNum() - garrisonNum;
            int patrolLeftNum = 0;


            int patrolNum = 0;

            for (int i = 0; i < interiorDefenceData.userArmyInfo.Count; i++)
            {
                if (interiorDefenceData.userArmyInfo[i].State == FormationState.Patrol)
                {
                    patrolNum++;
                }
            }
            int patrolMaxNum = GetMaxNumPatrol();
            patrolLeftNum = patrolMaxNum - patrolNum;

            return Mathf.Min(garrisonLeftNum, patrolLeftNum);
        }
        public override long GetTeamSampleConfigSid()
        {
            return Config.TeamId;
        }
        /// <summary>
        /// Cached in m_TeamConfig after the first lookup by Config.TeamId, so a later change of
        /// config does not refresh it.
        /// </summary>
        public override TeamSampleConfig TeamConfig
        {
            get { return m_TeamConfig ?? (m_TeamConfig = ConfigManager.Instance.GetConfigFromDic<TeamSampleConfig>(GetTeamSampleConfigSid())); }
        }
        /// <summary>
        /// Fetches team info for this tile, using the team type from the team sample and the tile's
        /// u,v string. It then opens TeamCreatWindow with team info built from this town; the flag
        /// passed is true only for an outer-wall rally. The window gets a refresh callback that
        /// requests the same point again and hands the reply on. A protected player attacking a
        /// town not held by their union goes through CheckMineProtect first, and the menu is hidden
        /// only on that path.
        /// </summary>
        public void TeamAttack(PlayerMapFunc type)
        {
            if (PlayerModel.Inst.CheckIsProtectedState() && !IsMySociatyData)
            {
                MapFuncMenuManage.Inst.CheckMineProtect(() =>
                {
                    return !IsMySociatyData;
                }, () =>
                {
                    GameNetBase.getNet<TeamNet>().GetPointTeamInfo(TeamSample.GetTeamSample(GetTeamSampleConfigSid()).TeamType, MapUtils.UVToStr(u, v), (ErlArray erlarr) =>
                    {
                        TeamCreatWindow.OpenWindow(TeamInfo.GetTeamInfoByMapTileData(this, type == PlayerMapFunc.JiJieWaiCheng), erlarr, (Call) =>
                        {
                            GameNetBase.getNet<TeamNet>().GetPointTeamInfo(TeamSample.GetTeamSample(GetTeamSampleConfigSid()).TeamType, MapUtils.UVToStr(u, v), (ErlArray erl) =>
                            {
                                if (Call != null)
                                {
                                    Call(erl);
                                }
                            });
                        });
                    });
                    MapFuncMenuManage.Inst.HideFuncMenu(true, true);
                });
            }
            else
            {
                GameNetBase.getNet<TeamNet>().GetPointTeamInfo(TeamSample.GetTeamSample(GetTeamSampleConfigSid()).TeamType, MapUtils.UVToStr(u, v), (ErlArray erlarr) =>
                {
                    TeamCreatWindow.OpenWindow(TeamInfo.GetTeamInfoByMapTileData(this, type == PlayerMapFunc.JiJieWaiCheng), erlarr, (Call) =>
                    {
                        GameNetBase.getNet<TeamNet>().GetPointTeamInfo(TeamSample.GetTeamSample(GetTeamSampleConfigSid()).TeamType, MapUtils.UVToStr(u, v), (ErlArray erl) =>
                        {
                            if (Call != null)
                            {
                                Call(erl);
                            }
                        });
                    });
                });
            }
        }
    }
}
