/*
 * Describes one building slot inside a town on the map. It parses its server tuple, works out its
 * sprite and slot index from the parent town's layout, and answers which attribute values, icons
 * and build state apply. Checks before repair, rebuild or production go through
 * IsMeetConditionOperateType, which picks a list of condition states, and then IsMeetConditions,
 * which tests each state and shows the message of the first failing one. Level, max level and
 * queue checks read the parent town, and that town's storage building supplies resource counts.
 * After parsing, the building is pushed into the building model and its message queue.
 */
using System;
using System.Collections.Generic;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.Asset;
using ConditionState = GameLib.MapBuildingModel.ConditionState;
namespace GameLib
{
	public class MapTileTownBuildingData : MapTileBuildingData
	{
		/// <summary>
		/// Position of this building in the config's uvPos list, set in HandleServceData by
		/// matching the tile to the town origin plus each offset.
		/// </summary>
		public int BuildingIndex;

		/// <summary>
		/// Bow tower icon paths, filled on first read from the terrain config and the current
		/// spriteId and then reused.
		/// </summary>
		private string uiIcon;

		private string mapIcon;

		public Def.TownBuildingType TownBuildingType => Config.TownBuildingType;

		public override MapInfoType Type => MapInfoType.TownBuilding;

		public override string UIIconPath
		{
			get
			{
				Def.TownBuildingType townBuildingType = TownBuildingType;
				// Bow towers take their icon from the terrain config for the tile's terrain type,
				// indexed by the sprite chosen in HandleServceData; other types use the config
				// name. The path is cached on first read, so a later spriteId change does not
				// alter it.
				if (townBuildingType == Def.TownBuildingType.BowTower)
				{
					TerrainConfig terrainConfig = MapModel.Instance.TerrainConfigDic[TreeainType];
					if (uiIcon == null)
					{
						uiIcon = terrainConfig.GetQuadImagePathByShowSpriteId(spriteId).ToString();
					}
					return uiIcon;
				}
				return Config.UIIconName;
			}
		}

		public override string MapIconPath
		{
			get
			{
				Def.TownBuildingType townBuildingType = TownBuildingType;
				// Same lookup and caching as UIIconPath, kept in its own field.
				if (townBuildingType == Def.TownBuildingType.BowTower)
				{
					TerrainConfig terrainConfig = MapModel.Instance.TerrainConfigDic[TreeainType];
					if (mapIcon == null)
					{
						mapIcon = terrainConfig.GetQuadImagePathByShowSpriteId(spriteId).ToString();
					}
					return mapIcon;
				}
				return Config.mapSpriteName;
			}
		}

		/// <summary>
		/// Level and max level come from the parent town, not from this building's server level.
		/// </summary>
		public override int Lv => ParenTileTownData.Lv;

		public override int OpenMaxLv => ParenTileTownData.Config.maxlevel;

		/// <summary>
		/// Free only when every building of this type in the parent town, this one included, is
		/// Idle or Destroyed; an empty set counts as free.
		/// </summary>
		private bool IsBuildingQueueFree()
		{
			Dictionary<int, MapTileTownBuildingData> dictionary = ParenTileTownData.TileBuildingDataDic[TownBuildingType];
			using (Dictionary<int, MapTileTownBuildingData>.Enumerator enumerator = dictionary.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, MapTileTownBuildingData> current = enumerator.Current;
					if (current.Value.GetCurBuildingState() != MapBuildingState.Idle && current.Value.GetCurBuildingState() != MapBuildingState.Destroyed)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Starts from the config value for the level and town tile type. Some attribute and
		/// building combinations then pass it through the added-attribute influence, and the result
		/// is truncated to int. Combinations not listed return the config value unchanged.
		/// </summary>
		public override int GetAttrValue(int _lv, MapBuildingAttributeType _type)
		{
			int num = Config.GetTownBuildingAttr(_lv, _type, TownTileDataType);
			switch (_type)
			{
			case MapBuildingAttributeType.HP:
				if (TownBuildingType == Def.TownBuildingType.CityDefence && BuildingDetailType == MapBuildingDetailType.DefenseFence)
				{
					return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(num, AddAttrType.Sociaty_City_fence_hp);
				}
				if (TownBuildingType == Def.TownBuildingType.CityDefence && BuildingDetailType == MapBuildingDetailType.Bower)
				{
					return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(num, AddAttrType.Sociaty_City_archer_hp);
				}
				return num;
			case MapBuildingAttributeType.Atk:
				if (TownBuildingType == Def.TownBuildingType.CityDefence && BuildingDetailType == MapBuildingDetailType.Bower)
				{
					return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(num, AddAttrType.Sociaty_City_archer_atk);
				}
				if (TownBuildingType == Def.TownBuildingType.BowTower)
				{
					return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(num, AddAttrType.Sociaty_City_TowerAtk);
				}
				return num;
			case MapBuildingAttributeType.ForageLimit:
			case MapBuildingAttributeType.WoodLimit:
			case MapBuildingAttributeType.MineralLimit:
			case MapBuildingAttributeType.IronLimit:
				// All four resource limits share one warehouse capacity influence.
				return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(num, AddAttrType.Sociaty_City_Warehouse_Capacity);
			case MapBuildingAttributeType.ProductCostTime:
				if (TownBuildingType == Def.TownBuildingType.CityDefence)
				{
					return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(num, AddAttrType.Sociaty_City_TrapTime);
				}
				return num;
			case MapBuildingAttributeType.Defence:
				if (TownBuildingType == Def.TownBuildingType.CityDefence && BuildingDetailType == MapBuildingDetailType.DefenseFence)
				{
					return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(num, AddAttrType.Sociaty_City_fence_Def);
				}
				if (TownBuildingType == Def.TownBuildingType.BowTower)
				{
					return (int)AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(num, AddAttrType.Sociaty_City_TowerDef);
				}
				return num;
			default:
				return num;
			}
		}

		/// <summary>
		/// Every state is checked, even after one fails. The loop runs from last to first, and each
		/// failure overwrites str and noMeetState, so the message shown is that of the earliest
		/// failing state in the argument list. For states (A, B) where both fail, B is checked
		/// first and A's message wins.
		/// </summary>
		public bool IsMeetConditions(bool isShowErrorView, params ConditionState[] states)
		{
			bool result = true;
			ConditionState noMeetState = ConditionState.None;
			string str = "";
			for (int num = states.Length - 1; num >= 0; num--)
			{
				if (!IsMeetCondition(states[num], ref str, ref noMeetState))
				{
					result = false;
				}
			}
			// The callback registered for the failing state and the popup run only when they are
			// asked for and a message was set.
			if (!string.IsNullOrEmpty(str) && isShowErrorView && !result)
			{
				if (MapBuildingModel.Instance.ConditionNoMeetCallBacks.ContainsKey(noMeetState))
				{
					MapBuildingModel.Instance.ConditionNoMeetCallBacks[noMeetState]();
				}
				PopViewManager.Instance.ShowFloatView(str, 0.5f, 0.0f, false);
			}
			return result;
		}

		protected virtual bool IsMeetCondition(ConditionState state, ref string str, ref ConditionState noMeetState)
		{
			// Without a storage building at index 0, every condition fails with no message, so
			// nothing is shown.
			TileTownBuilding_StorageData tileTownBuilding_StorageData = ParenTileTownData.GetTileBuildingDataByIndex(Def.TownBuildingType.Storage, 0) as TileTownBuilding_StorageData;
			if (tileTownBuilding_StorageData == null)
			{
				return false;
			}
			switch (state)
			{
			case ConditionState.ResourceEnough:
				// Compares each resource cost of the next possible operation against the storage
				// count for the matching storage goods type; the first shortfall fails.
				using (Dictionary<ResType, long>.Enumerator enumerator = GetOperateCostResTypes(GetNextMayOperateState()).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<ResType, long> current = enumerator.Current;
						if (current.Value > tileTownBuilding_StorageData.CurStorageResNumDic[MapBuildingModel.Instance.GetTownStorageGoodsType(current.Key)])
						{
							str = Lang.get("MapBuilding_Tip_33");
							noMeetState = ConditionState.ResourceEnough;
							return false;
						}
					}
				}
				break;
			case ConditionState.BuildingLvRelativeTownLv:
				if (Lv >= ParenTileTownData.Lv)
				{
					str = Lang.get("MapBuilding_Tip_34", BuildingName);
					noMeetState = ConditionState.BuildingLvRelativeTownLv;
					return false;
				}
				break;
			case ConditionState.QueueSpaceEnough:
				if (!IsBuildingQueueFree())
				{
					if (TownBuildingType == Def.TownBuildingType.CityDefence)
					{
						str = Lang.get("MapBuilding_Tip_40");
					}
					else
					{
						str = Lang.get("MapBuilding_Tip_35", BuildingName);
					}
					noMeetState = ConditionState.QueueSpaceEnough;
					return false;
				}
				break;
			case ConditionState.TownIsPeace:
				if (ParenTileTownData.State == MapCityState.Fighting)
				{
					str = Lang.get("MapBuilding_Tip_37");
					noMeetState = ConditionState.TownIsPeace;
					return false;
				}
				break;
			case ConditionState.IsCityOwnerOrSocialOwner:
				if (!ParenTileTownData.IsCityOwner())
				{
					str = Lang.get("MapBuilding_Tip_36");
					noMeetState = ConditionState.IsCityOwnerOrSocialOwner;
					return false;
				}
				break;
			case ConditionState.IsOurSociatyTown:
				if (!IsMySociatyData)
				{
					str = Lang.get("MapBuilding_Tip_38");
					noMeetState = ConditionState.IsOurSociatyTown;
					return false;
				}
				break;
			case ConditionState.IsNeedRepair:
				// Repair needs HP strictly between zero and the HP attribute at the level Lv
				// reports; full HP and zero HP fail with different messages.
				if (GetCurrentHP() >= GetAttrValue(Lv, MapBuildingAttributeType.HP))
				{
					str = Lang.get("MapBuilding_Tip_42");
					noMeetState = ConditionState.IsNeedRepair;
					return false;
				}
				if (GetCurrentHP() <= 0)
				{
					str = Lang.get("MapBuilding_Tip_45");
					noMeetState = ConditionState.IsNeedRepair;
					return false;
				}
				break;
			case ConditionState.IsNeedRebuild:
				// Rebuild applies only to a building at exactly zero HP.
				if (GetCurrentHP() != 0)
				{
					str = Lang.get("MapBuilding_Tip_46");
					noMeetState = ConditionState.IsNeedRebuild;
					return false;
				}
				break;
			}
			return true;
		}

		public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, params object[] args)
		{
			switch (type)
			{
			case PlayerMapFunc.Repair_MapBuilding:
				// Repair and rebuild open the building info window only when this is a town
				// building sprite and the map-button conditions pass, with errors shown otherwise;
				// a failed check returns false.
				if (TileMapData.IsTownBuilding(spriteId) && IsMeetConditionOperateType(MapBuildingOperateType.Repair, isShowErrorView: true, isMapFuncBtn: true))
				{
					ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownBuildingInfoWindow, ELoadType.Default, mapView, ParenTileTownData, TownBuildingType, BuildingIndex);
					return true;
				}
				break;
			case PlayerMapFunc.Rebuild_MapBuilding:
				if (TileMapData.IsTownBuilding(spriteId) && IsMeetConditionOperateType(MapBuildingOperateType.Rebuild, isShowErrorView: true, isMapFuncBtn: true))
				{
					ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownBuildingInfoWindow, ELoadType.Default, mapView, ParenTileTownData, TownBuildingType, BuildingIndex);
					return true;
				}
				break;
			case PlayerMapFunc.Check_DiTuJianZhu:
				// The check action opens the info window but still reaches the return false after
				// the switch.
				ShowWindowManager.Instance.OpenUI(Def.eWindowType.CheckBuildingInfoWindow, ELoadType.Default, this);
				break;
			default:
				return base.UseMapTileFunction(mapView, type, args);
			}
			return false;
		}

		public string BuildingName
		{
			get
			{
				if (TownBuildingType == Def.TownBuildingType.CityDefence)
				{
					return Lang.get("citybuilding_CityDefence_name");
				}
				return Name;
			}
		}

		/// <summary>
		/// The map-button path for Rebuild and Repair leaves out the resource and queue checks,
		/// which the full path adds. The order of the arguments sets which message wins when
		/// several fail. Cancel operations need no conditions, only the matching current state.
		/// </summary>
		public bool IsMeetConditionOperateType(MapBuildingOperateType operateType, bool isShowErrorView, bool isMapFuncBtn)
		{
			switch (operateType)
			{
			case MapBuildingOperateType.Rebuild:
				if (isMapFuncBtn)
				{
					return IsMeetConditions(isShowErrorView, ConditionState.IsOurSociatyTown, ConditionState.IsCityOwnerOrSocialOwner, ConditionState.TownIsPeace, ConditionState.IsNeedRebuild);
				}
				return IsMeetConditions(isShowErrorView, ConditionState.IsOurSociatyTown, ConditionState.IsCityOwnerOrSocialOwner, ConditionState.TownIsPeace, ConditionState.ResourceEnough, ConditionState.QueueSpaceEnough, ConditionState.IsNeedRebuild);
			case MapBuildingOperateType.Repair:
				if (isMapFuncBtn)
				{
					return IsMeetConditions(isShowErrorView, ConditionState.IsOurSociatyTown, ConditionState.IsCityOwnerOrSocialOwner, ConditionState.TownIsPeace, ConditionState.IsNeedRepair);
				}
				return IsMeetConditions(isShowErrorView, ConditionState.IsOurSociatyTown, ConditionState.IsCityOwnerOrSocialOwner, ConditionState.TownIsPeace, ConditionState.IsNeedRepair, ConditionState.QueueSpaceEnough, ConditionState.ResourceEnough);
			case MapBuildingOperateType.Product:
				return IsMeetConditions(isShowErrorView, ConditionState.IsOurSociatyTown, ConditionState.IsCityOwnerOrSocialOwner, ConditionState.IsCanProduct, ConditionState.TownIsPeace, ConditionState.QueueSpaceEnough, ConditionState.ResourceEnough);
			case MapBuildingOperateType.CancleProduct:
				if (GetCurBuildingState() == MapBuildingState.Building)
				{
					return true;
				}
				break;
			case MapBuildingOperateType.CancleRebuild:
				if (GetCurBuildingState() == MapBuildingState.Rebuilding)
				{
					return true;
				}
				break;
			}
			return false;
		}

		/// <summary>
		/// A repair or rebuild whose end time has passed counts as finished even before the server
		/// reports it. With start 1000, need 300 and now 1301, the state becomes Idle if HP is
		/// above zero and Destroyed otherwise.
		/// </summary>
		public override MapBuildingState GetCurBuildingState()
		{
			MapBuildingState curBuildingState = base.GetCurBuildingState();
			MapBuildingState buildingServceState = BuildingServceState;
			if (buildingServceState == MapBuildingState.Repairing || buildingServceState == MapBuildingState.Rebuilding)
			{
				if (BuildingServceStateStartTime + BuildingStateNeedTime < TimeKit.GetSecondTime())
				{
					curBuildingState = ((GetCurrentHP() > 0) ? MapBuildingState.Idle : MapBuildingState.Destroyed);
				}
			}
			return curBuildingState;
		}

		public override void HandleServceData(ErlArray arr)
		{
			base.HandleServceData(arr);
			// Fields are read in fixed order from index 1 of the inner array, and each read moves
			// index on; changing the order moves every later field.
			ErlArray fields = arr.Value[1] as ErlArray;
			int index = 1;
			int townId = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			// The first field is the parent town's id; its position is stored rather than the id.
			ParentTownUVPos = MapTownModel.Instance.GeTileTownData(townId).GetPosInt;
			InfoSid = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			// The bow tower sprite depends on the detail type; other detail types keep the current
			// spriteId.
			if (TownBuildingType == Def.TownBuildingType.BowTower)
			{
				switch (BuildingDetailType)
				{
				case MapBuildingDetailType.LowBowTower:
					spriteId = 109;
					break;
				case MapBuildingDetailType.NormalBowTower:
					spriteId = 110;
					break;
				case MapBuildingDetailType.AdvancedBowTower:
					spriteId = 111;
					break;
				case MapBuildingDetailType.MagicBowTower:
					spriteId = 112;
					break;
				}
			}
			// Slot positions in config are offsets from the town tile: with the town at (10,20)
			// and an offset of (2,-1), the slot is (12,19). When no slot matches, BuildingIndex
			// keeps its earlier value.
			for (int i = 0; i < Config.uvPos.Length; i++)
			{
				int slotU = Config.uvPos[i][0] + ParenTileTownData.u;
				int slotV = Config.uvPos[i][1] + ParenTileTownData.v;
				if (u == slotU && v == slotV)
				{
					BuildingIndex = i;
				}
			}
			CurServerHP = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			ServerLv = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			// Speed is scaled by 10000, so 2500 becomes 0.25.
			ArmyBuildingSpeed = (float)StringUtils.Str2Int(fields.Value[index++].GetValueString()) * 0.0001f;
			ArmyStartBuildingTime = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			ErlArray erlArray = fields.Value[index++] as ErlArray;
			BuildingServceState = (MapBuildingState)StringUtils.Str2Int(erlArray.Value[0].GetValueString());
			BuildingServceStateStartTime = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
			erlArray = (fields.Value[index++] as ErlArray);
			buildingServceState2 = (MapBuildingState)StringUtils.Str2Int(erlArray.Value[0].GetValueString());
			buildingServceStateTime2 = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
			erlArray = (fields.Value[index++] as ErlArray);
			// The third nested array holds the state-specific values. The need time sits at
			// element 2 for repairs or element 5 for rebuilds, the repair total at element 3, and
			// the patrol time at element 4 for every state.
			switch (BuildingServceState)
			{
			case MapBuildingState.Repairing:
				BuildingStateNeedTime = StringUtils.Str2Int(erlArray.Value[2].GetValueString());
				RepairAllHp = StringUtils.Str2Int(erlArray.Value[3].GetValueString());
				break;
			case MapBuildingState.Rebuilding:
				BuildingStateNeedTime = StringUtils.Str2Int(erlArray.Value[5].GetValueString());
				break;
			default:
				// Outside a repair, the amount to repair is the current max HP minus the server
				// HP.
				RepairAllHp = GetCurMaxHP() - CurServerHP;
				break;
			}
			lastPatrolTime = StringUtils.Str2Int(erlArray.Value[4].GetValueString());
			erlArray = (fields.Value[index++] as ErlArray);
			SocUid = erlArray.Value[0].GetValueString();
			SocName = erlArray.Value[1].GetValueString();
			defArmyNum = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			// Both model updates run last, so they see every field parsed above.
			MapBuildingModel.Instance.UpdateTownBuildingData(this);
			MapBuildingModel.Instance.UpdateBuildingMsgQueue(this);
		}
	}
}
