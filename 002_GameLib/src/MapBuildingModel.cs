/*
 * Keeps client-side state for map buildings owned by the player's guild (sociaty) and for
 * buildings inside towns, in one lazily created singleton. Server replies arrive as ErlArray trees
 * through MapBuildingNet callbacks. The Parse methods read those trees by fixed positions and
 * write the values into tile data objects. They then store the tiles with UpdateTownBuildingData
 * and mirror running timers into MSGQuequeManager queues through UpdateBuildingMsgQueue. Placement
 * checks test a tile against the area point lists of other guilds' buildings in view, and a
 * separate group of fields, fed by UpdateFightSids and then UpdateFightingSids, tracks which guild
 * and town buildings are under attack.
 */
using System.Collections.Generic;
using HonorCore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using UnityEngine;
using TownBuildingType = GameLib.Def.TownBuildingType;

namespace GameLib
{
public class MapBuildingModel : ModelBase
{
	/// <summary>
	/// Outcomes of a building condition check; ConditionNoMeetCallBacks uses these values as keys.
	/// </summary>
	public enum ConditionState
	{
	    BugMaterialNoMeet,
	    ShutDown,
	    None,
	    ResourceEnough,
	    BuildingLvRelativeTownLv,
	    QueueSpaceEnough,
	    TownIsPeace,
	    IsCityOwnerOrSocialOwner,
	    IsOurSociatyTown,
	    IsNeedRepair,
	    IsNeedRebuild,
	    IsCanProduct,
	}
	/// <summary>
	/// Created on first access. Dispose clears the static field, so the next access builds a fresh
	/// model with empty dictionaries and fight lists.
	/// </summary>
	public static MapBuildingModel Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new MapBuildingModel();
			}
			
			return instance;
		}
	}
	
	private static MapBuildingModel instance;

    /// <summary>
    /// This class only creates this map as an empty dictionary; it never adds to it or reads it.
    /// </summary>
    public Dictionary<ConditionState, CallBack> ConditionNoMeetCallBacks = new Dictionary<ConditionState, CallBack>();
    /// <summary>
    /// Guild building data keyed by bsid, filled by ParseSocData and ParseSocDataTest and read by
    /// GetSociatyBuildData.
    /// </summary>
    private Dictionary<long, MapBuildingData> MySociatyBuildList = null;
    /// <summary>
    /// Nested by town sid, then building type, then building index. GetTownBuildData reads it, and
    /// nothing in this class adds entries.
    /// </summary>
    private Dictionary<long, Dictionary<TownBuildingType, Dictionary<int, MapBuildingData>>> MyTownBuildDic = null;
    /// <summary>
    /// Town sids whose buildings are under attack. Only sids that have a MapAreaTownConfig entry
    /// are added.
    /// </summary>
    private List<long> m_nFightMapBuildingList = new List<long>();
    /// <summary>
    /// Tile list from the last ParseSocData call that had at least one building.
    /// GetRoleBuildDataList returns it only when its first item's InfoSid matches the requested
    /// sid.
    /// </summary>
    List<MapTileBuildingData> m_MyRoleBuildList = null;
        
    /// <summary>
    /// True while the fight sid list holds the player's own guild uid, or after
    /// UpdateSociatyFightingState sets it.
    /// </summary>
    private bool m_bIsSociatyBuildingFighting = false;

	private MapBuildingModel() 
	{
        // Both dictionaries start empty; lookups on them return null until data is parsed.
        MySociatyBuildList = new Dictionary<long, MapBuildingData>();
        MyTownBuildDic = new Dictionary<long, Dictionary<TownBuildingType, Dictionary<int, MapBuildingData>>>();
    }
   /// <summary>
   /// 从服务端获取自己社团建筑列表信息
   /// </summary>
    public void GetSociaBuildingDataFromServce(MapBuildingConfig bconfig, int tsid, CallBack onComplete)
    {
        // The request carries the town sid and the building config id. The reply is parsed before
        // onComplete runs, so the callback already sees the updated MySociatyBuildList.
        GameNetBase.getNet<MapBuildingNet>().GetSociaBuildingList(tsid, (int)bconfig.id, (data) =>
        {
            ParseSocData(bconfig, data as ErlArray);
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }


    /// <summary>
    /// 获取城池建筑队列信息
    /// </summary>
    public MSGQueueItemData GetTownBuildingQueueData(int tsid, TownBuildingType buildingType, int buildingIndex)
    {
        List<MSGQueueItemData> dataList = new List<MSGQueueItemData>();
        //目前由于只有城防箭塔一个建筑, 先这么写
        switch (buildingType)
        {
            // Only these two types have queues. Any other type keeps the empty list, and the
            // method returns null.
            case TownBuildingType.CityDefence:
                dataList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.TownCityDefence); 
                break;
            case TownBuildingType.BowTower:
                dataList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.TownBowTower);
                break;
        }
        //状态队列中查找数据
        if (dataList == null || dataList.Count == 0)
        {
            return null;
        }
        // Arg holds the building index (set in UpdateBuildingMsgQueue) and SID holds the town sid;
        // both must match. Example: tsid 7 with index 1 picks the item whose SID is 7 and whose
        // Arg is 1, or null if there is none.
        return dataList.Find((msgDta) =>
        {
            int index = System.Convert.ToInt32(msgDta.Arg);
            return index == buildingIndex && msgDta.SID == tsid;
        });
    }



    /// <summary>
    /// 更新建筑队列数据
    /// </summary>
    public void UpdateBuildingMsgQueue(MapTileTownBuildingData buildingData)
    {
        Log.Debug($"城池建筑:{buildingData.TownBuildingType}的{buildingData.BuildingIndex}号建筑加入到操作队列中");
        if (buildingData == null)
        {
            throw new System.Exception("建筑队列添加失败");
        }
        // All is the fallback queue type for any building type other than CityDefence and
        // BowTower.
        MSGQueueType queueType = MSGQueueType.All;
        switch (buildingData.TownBuildingType)
        {
            case TownBuildingType.CityDefence:
                queueType = MSGQueueType.TownCityDefence;
                break;
            case TownBuildingType.BowTower:
                queueType = MSGQueueType.TownBowTower;
                break;
        }
        // The one entry for this town and queue type. It decides below whether to update, add or
        // remove.
        MSGQueueItemData msgCurrData = MSGQuequeManager.Inst.GetMSGQueue(buildingData.ParenTileTownData.InfoSid, queueType);
        MapBuildingState buildingState = buildingData.GetCurBuildingState();
        // Building, Repairing and Rebuilding keep a countdown in the queue. CD and every other
        // state remove this building's entry.
        switch (buildingState)
        {
            case MapBuildingState.Building:
            case MapBuildingState.Repairing:
            case MapBuildingState.Rebuilding:
                // Snapshot of the running state. Start time and left time come from the tile,
                // NeedTime is the cost of the current state, and Arg stores the building index so
                // later lookups can match it.
                MSGQueueItemData msgData = new MSGQueueItemData()
                {
                    SID = buildingData.ParenTileTownData.InfoSid,
                    StartTime = buildingData.BuildingServceStateStartTime,
                    NeedTime = buildingData.GetStateCostTime(buildingData.GetCurBuildingState()),
                    LeftTime = buildingData.GetCurStateLeftTime(),
                    Arg = buildingData.BuildingIndex, 
                    QueueType = queueType,
                };
                if (buildingState == MapBuildingState.Destorying)
                {
                    msgData.TimeOverDo = () =>
                    {
                        //拆除成功, 移除当前建筑地块信息, 恢复原空地
                        var mapRes = MapTileData.CreateData(buildingData.u, buildingData.v, 0, false);
                        MapModel.Instance.UpdateTileDataMap(mapRes);
                        var mapLis = new List<MapTileData>() { mapRes };
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, mapLis);
                    };
                }
                else
                {
                    // When the timer runs out, the tile is redrawn by dispatching UpdateMapPoint
                    // with this building in a one-item list.
                    msgData.TimeOverDo = () =>
                    {
                        var mapLis = new List<MapTileData>() { buildingData as MapTileData };
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, mapLis);
                    };
                }
                // Because of short-circuit evaluation, UpdateMSGQueueData is only tried when an
                // entry already exists. A missing entry or a failed update both lead to adding the
                // new item.
                if (msgCurrData == null || !MSGQuequeManager.Inst.UpdateMSGQueueData(queueType, buildingData.ParenTileTownData.InfoSid, msgData))
                {
                    //没有当前队列数据, 或更新操作没有成功
                    MSGQuequeManager.Inst.AddToMSGQueue(msgData);
                }
                break;
            case MapBuildingState.CD:
            default:
                // The entry is removed only if its Arg is this building's index. An idle building
                // then does not clear the timer of another building that shares the same town and
                // queue type.
                if(msgCurrData != null && buildingData.BuildingIndex == System.Convert.ToInt32(msgCurrData.Arg))
                {
                    MSGQuequeManager.Inst.RemoveFromMSGQueue(buildingData.ParenTileTownData.InfoSid, queueType);
                }
                break;
        }
    }


    /// <summary>
    /// 城池建筑计时器运行完毕, 进行特殊处理(如弓箭塔需要从服务端获取造箭数据)
    /// </summary>
    public void BuildingQueueOnComplete(int tsid, TownBuildingType buildingType, CallBack onComplete)
    {
        // Fetched before the request, so that the server reply can be parsed into this town's
        // tiles.
        var curTownData = MapTownModel.Instance.GeTileTownData(tsid);
        MSGQueueType msgQueueType = (MSGQueueType)0;
        TownBuildingType curBuilding = TownBuildingType.None;
        bool isRepost = false;
        // Only CityDefence gets a queue type and is reported back to the server. Other types read
        // the queue with type value 0 and then go straight to onComplete.
        switch (buildingType)
        {
            case TownBuildingType.CityDefence:
                msgQueueType = MSGQueueType.TownCityDefence;
                break;
        }
        switch (buildingType)
        {
            case TownBuildingType.CityDefence:
                isRepost = true;
                break;
        }
        //获取目前运行的状态队列数据,是否应该请求服务端
        var queueDataList = MSGQuequeManager.Inst.GetMSGQueueListByType(msgQueueType);
        int buildingIndex = 0;
        if (queueDataList.Count > 0)
        {
            if (queueDataList.Count > 1)
            {
                Log.Error($"当前建筑状态消息队列:{buildingType} 出现了多个数据");
            }
            else
            {
                buildingIndex = System.Convert.ToInt32(queueDataList[0].Arg);
            }
        }
        Log.Debug($"城池建筑:{buildingType}的{buildingIndex}号建筑操作已完成");
        if (isRepost)
        {
            // The reply is the next production queue. If it is empty, nothing more is queued, so
            // the whole town is reloaded. Otherwise only the queue part is parsed, which also
            // re-adds the timer through UpdateBuildingMsgQueue.
            GameNetBase.getNet<MapBuildingNet>().NoticePrductComplete(tsid, buildingType, buildingIndex, (productQueueData) =>
            {
                if (productQueueData == null || productQueueData.Value.Length == 0)
                {
                    GetTownBuildingDataFromServce(tsid, onComplete);  
                }
                else
                {
                    ParseTownBuildingQueueData(curTownData, productQueueData);
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
                
            });
        }
        else
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    /// <summary>
    /// 移除建筑队列数据
    /// </summary>
    public void RemoveBuildingMsgQueue(MapTileTownBuildingData tileBuildingData)
    {
        List<MSGQueueItemData> dataList = new List<MSGQueueItemData>();
        MSGQueueItemData msgData = new MSGQueueItemData();
        MSGQueueType queueType = (MSGQueueType)0;
        TownBuildingType buildingType = tileBuildingData.TownBuildingType;
        switch (buildingType)
        {
            case TownBuildingType.CityDefence:
                queueType = MSGQueueType.TownCityDefence;
                break;
        }
        // Uses the same SID and Arg matching as GetTownBuildingQueueData. Only CityDefence maps to
        // a queue type here.
        dataList = MSGQuequeManager.Inst.GetMSGQueueListByType(queueType);
        //状态队列中查找数据
        if (dataList == null || dataList.Count == 0)
        {
            msgData = null;
        }
        else
        {
            msgData = dataList.Find((msgDta) =>
            {
                int index = System.Convert.ToInt32(msgDta.Arg);
                return index == tileBuildingData.BuildingIndex && msgDta.SID == tileBuildingData.ParenTileTownData.InfoSid;
            });

        }
        // With no matching entry in the queue, nothing is removed.
        if (msgData == null)
        {
            return;
        }
        //移除数据
        MSGQuequeManager.Inst.RemoveFromMSGQueue(msgData);
    }


    /// <summary>
    /// 获取通用资源类型
    /// </summary>
    public ResType GetCommonResType(TownStorageGoodsType resType)
    {
        // The four named storage goods map to their resource types. Any other value is cast by its
        // number, so it keeps the same numeric value under ResType.
        switch (resType)
        {
            case TownStorageGoodsType.Wood:
                return ResType.Res_Wood;
            case TownStorageGoodsType.Iron:
                return ResType.Res_Iron;
            case TownStorageGoodsType.Mineral:
                return ResType.Res_Mineral;
            case TownStorageGoodsType.Forage:
                return ResType.Res_Forage;
            default:
                return (ResType)resType;
        }
    }


    /// <summary>
    /// 更新建筑数据
    /// </summary>
    public void UpdateTownBuildingData(MapTileTownBuildingData tileBuildingData)
    {
        //获取当前城池绘制数据
        var townTileBuildDic = tileBuildingData.ParenTileTownData.TileBuildingDataDic;
        // Inserts or overwrites the tile in the parent town's dictionary (type, then index, then
        // tile). The inner dictionary is created when the first building of a type arrives.
        if (townTileBuildDic.ContainsKey(tileBuildingData.TownBuildingType))
        {
            if (townTileBuildDic[tileBuildingData.TownBuildingType].ContainsKey(tileBuildingData.BuildingIndex))
            {
                //原数据中包含此地块数据, 进行地块数据的覆盖
                townTileBuildDic[tileBuildingData.TownBuildingType][tileBuildingData.BuildingIndex] = tileBuildingData;
            }
            else
            {
                //原数据中不包含此新地块数据, 作为新地块数据 填充至当前建筑绘制数据中
                townTileBuildDic[tileBuildingData.TownBuildingType].Add(tileBuildingData.BuildingIndex, tileBuildingData);
            }
        }
        else
        {
            //原数据中不包含此类建筑数据, 新添加地块数据
            Dictionary<int, MapTileTownBuildingData> singleTypeBuildDic = new Dictionary<int, MapTileTownBuildingData>() 
            { 
                { tileBuildingData.BuildingIndex, tileBuildingData } 
            };
            townTileBuildDic.Add(tileBuildingData.TownBuildingType, singleTypeBuildDic);
        }

        //箭塔数据特殊处理,同时需要更新数据到地块map中
        if (tileBuildingData.TownBuildingType == TownBuildingType.BowTower)
        {
            // Bow towers are also written into the global tile map, so lookups by position return
            // this updated object.
            MapModel.Instance.UpdateTileDataMap(tileBuildingData);
        }
    }


    /// <summary>
    /// 获取城池存储品类型
    /// </summary>
    public TownStorageGoodsType GetTownStorageGoodsType(ResType resType)
    {
        // Reverse of GetCommonResType. Unlisted values keep their number under
        // TownStorageGoodsType.
        switch (resType)
        {
            case ResType.Res_Wood:
                return TownStorageGoodsType.Wood;
            case ResType.Res_Iron:
                return TownStorageGoodsType.Iron;
            case ResType.Res_Mineral:
                return TownStorageGoodsType.Mineral;
            case ResType.Res_Forage:
                return TownStorageGoodsType.Forage;
            default:
                return (TownStorageGoodsType)resType;
        }
    }



    
	/// <summary>
	/// Reply layout: [0] donated value, [1] list of buildings, each built as [uv position string,
	/// level, [state, state start time]]. An empty reply goes to ParseSocDataTest instead.
	/// </summary>
	public void ParseSocData(MapBuildingConfig bconfig, ErlArray arr)
	{
	    if (arr.Value.Length == 0)
	    {
	        ParseSocDataTest(bconfig);
	        return;
	    }
        MapBuildingData mapBuildingData = new MapBuildingData((int)bconfig.id);
        mapBuildingData.currDonateValue = StringUtils.ToInt(arr.Value[0].GetValueString());
        var buildArrAll = arr.Value[1] as ErlArray;
        for (int i = 0; i < buildArrAll.Value.Length; i++)
	    {
	        var buildData = buildArrAll.Value[i] as ErlArray;
            //建筑列表数据处理
	        MapTileBuildingData tileBuilding = new MapTileBuildingData();
	        // The same position string is read as one int for ParentTownUVPos and is also split
	        // into u and v by MapUtils.StrToUV.
	        tileBuilding.ParentTownUVPos = StringUtils.ToInt(buildData.Value[0].GetValueString());
	        Vector2 curTileTileUV = MapUtils.StrToUV(buildData.Value[0].GetValueString());
	        tileBuilding.InfoSid = (int)bconfig.id;
	        tileBuilding.u = (int)curTileTileUV.x;
	        tileBuilding.v = (int)curTileTileUV.y;
	        tileBuilding.spriteId = (byte)bconfig.SpriteId;
	        tileBuilding.ServerLv = StringUtils.Str2Int(buildData.Value[1].GetValueString());
            //建筑状态处理
	        var buildStateArr= buildData.Value[2] as ErlArray;
	        // The state arrives as a number and is cast straight to MapBuildingState.
	        tileBuilding.BuildingServceState = (MapBuildingState) StringUtils.Str2Int(buildStateArr.Value[0].GetValueString());
	        tileBuilding.BuildingServceStateStartTime = StringUtils.Str2Int(buildStateArr.Value[1].GetValueString());

            mapBuildingData.MapBuildList.Add(tileBuilding);
            // Points at the list being filled, so after the loop it holds every parsed building.
            // With zero buildings it keeps its previous value.
            m_MyRoleBuildList = mapBuildingData.MapBuildList;
        }
        // Replaces any earlier entry stored under the same bsid.
        MySociatyBuildList[mapBuildingData.bsid] = mapBuildingData;
    }

     /// <summary>
     /// Called by ParseSocData when the server sends an empty array. It stores a fresh
     /// MapBuildingData for this config in MySociatyBuildList and replaces any earlier entry.
     /// </summary>
     public void ParseSocDataTest(MapBuildingConfig bconfig)
    {

        MapBuildingData mapBuildingData = new MapBuildingData((int)bconfig.id);
        for (int i = 0; i < 0; i++)
        {
            //建筑列表数据处理
            MapTileBuildingData tileBuilding = new MapTileBuildingData();
            Vector2 curTileTileUV = new Vector2(0, 0);
            tileBuilding.u = (int)curTileTileUV.x;
            tileBuilding.v = (int)curTileTileUV.y;
            tileBuilding.spriteId = (byte)bconfig.SpriteId;
            tileBuilding.ServerLv = 0;
            //建筑状态处理
            tileBuilding.BuildingServceState = MapBuildingState.Idle;
            tileBuilding.BuildingServceStateStartTime = TimeKit.GetSecondTime();

            mapBuildingData.MapBuildList.Add(tileBuilding);
        }
        MySociatyBuildList[mapBuildingData.bsid] = mapBuildingData;
    }

    /// <summary>
    /// 获取建筑index
    /// </summary>
    public int GetBuildingIndexByPos(int uvPos)
    {
        // Looks up the tile at the packed position with the flag set to true. Throws if that tile
        // is not a town building.
        var mapData = MapModel.Instance.GetMapTileData(uvPos, true);
        MapTileTownBuildingData townBuildData = mapData as MapTileTownBuildingData;
        if ( townBuildData == null)
        {
            throw new System.Exception("此坐标位置不是建筑");
        }
        return townBuildData.BuildingIndex;
    }


    /// <summary>
    /// 获取建筑类型
    /// </summary>
    public TownBuildingType GetBuildingTypeByPos(int uvPos)
    {
        // Same lookup and the same throw as GetBuildingIndexByPos, but returns the building type.
        var mapData = MapModel.Instance.GetMapTileData(uvPos, true);
        MapTileTownBuildingData townBuildData = mapData as MapTileTownBuildingData;
        if (townBuildData == null)
        {
            throw new System.Exception("此坐标位置不是建筑");
        }
        return townBuildData.TownBuildingType;
    }


    /// <summary>
    /// 解析当前城池的建筑数据
    /// </summary>
    public void ParseTownBuildingData(int tsid, ErlArray townBuildingDataArr)
    {
        // Reply layout: [0] town exp, [1] list of [goods config sid, amount], [2] daily output,
        // [3] list of production queues. The storage tile and the two CityDefence tiles (index 0
        // and 1) are fetched first so the values can be written into them.
        var curTownData = MapTownModel.Instance.GeTileTownData(tsid);
        //小地图信息解析
        curTownData.GetMiniMapData().Exp = StringUtils.Str2Int(townBuildingDataArr.Value[0].GetValueString());
        //获取当前城池部分建筑信息数据借以更新
        var storageData = curTownData.GetTileBuildingDataByIndex(TownBuildingType.Storage, 0) as TileTownBuilding_StorageData;
        var courtRyardData = curTownData.GetTileBuildingDataByIndex(TownBuildingType.CityDefence, 0) as TileTownBuilding_CityDefenceData;
        var barracksData = curTownData.GetTileBuildingDataByIndex(TownBuildingType.CityDefence, 1) as TileTownBuilding_CityDefenceData;

        // Storage is required. The two defence tiles may be missing; that only matters if their
        // goods appear in the list.
        if (storageData == null)
        {
            throw new System.Exception("当前城池仓库数据错误");
        }
        //仓库资源
        var storageResArr = townBuildingDataArr.Value[1] as ErlArray;
        if (storageResArr.Value.Length != 0)
        {
            for (int i = 0; i < storageResArr.Value.Length; i++)
            {
                //解析当前资源类型和数量为地块赋值
                var curResTypeNum = storageResArr.Value[i] as ErlArray;
                // The first number of each entry is a TownStorageGoodsConfig sid, and its
                // StorageGoodsType is the key in the storage dictionary.
                TownStorageGoodsConfig curResType = ConfigManager.Instance.GetConfigFromDic<TownStorageGoodsConfig>(StringUtils.Str2Int(curResTypeNum.Value[0].GetValueString()));
                int curResNum = StringUtils.Str2Int(curResTypeNum.Value[1].GetValueString());
                //为仓库地块赋值(易变数据用字典进行管理)
                storageData.CurStorageResNumDic[curResType.StorageGoodsType] = curResNum;

                //两类造兵建筑状态数据, 额外赋值(马厅和箭塔都在建筑管理端地块中增加了当前状态数量数据)
                switch (curResType.StorageGoodsType)
                {
                    // JuMa counts go to defence tile 0 and Bower counts to tile 1, the same split
                    // used by ParseTownBuildingQueueData. If the needed tile is missing, the whole
                    // method returns here and skips later goods, the daily output and the queues.
                    case TownStorageGoodsType.JuMa:
                        if (courtRyardData == null)
                        {
                            return;
                        }
                        courtRyardData.TownOwnNum = curResNum;
                        break;
                    case TownStorageGoodsType.Bower:
                        if (barracksData == null)
                        {
                            return;
                        }
                        barracksData.TownOwnNum = curResNum;
                        break;
                }
            }
        }
        //产量
        storageData.CurResDayNum = StringUtils.Str2Int(townBuildingDataArr.Value[2].GetValueString());

        //将数据赋值到对应城池数据地块中
        UpdateTownBuildingData(storageData);

        //建筑队列处理
        var buildingStatesArr = townBuildingDataArr.Value[3] as ErlArray;
        // Each queue entry is parsed into its defence tile and timer. With no queues, every
        // CityDefence tile is reset to Idle with start time 0. That reset indexes the CityDefence
        // dictionary directly, so the town must already hold that type.
        if (buildingStatesArr.Value.Length != 0)
        {
            for (int j = 0; j < buildingStatesArr.Value.Length; j++)
            {
                //解析当前建筑造兵队列
                var currTownBuildingQueueDataArr = buildingStatesArr.Value[j] as ErlArray;
                ParseTownBuildingQueueData(curTownData, currTownBuildingQueueDataArr);
            }
        }
        else
        {
            foreach (var district in curTownData.TileBuildingDataDic[TownBuildingType.CityDefence])
            {
                district.Value.BuildingServceState = MapBuildingState.Idle;
                district.Value.BuildingServceStateStartTime = 0;
            }
        }
    }


    /// <summary>
    /// 解析当前城池的建筑招兵队列数据 
    /// </summary>
    public void ParseTownBuildingQueueData(MapTileTownData tileTownData, ErlArray queueDataArr)
    {
        if (tileTownData == null)
        {
            //旗帜有空结构数据返回
            return;
        }
        var currTownBuildQueueData = queueDataArr;
        //当前建筑sid
        int buildingSid = StringUtils.Str2Int(currTownBuildQueueData.Value[0].GetValueString());
        TileTownBuilding_CityDefenceData curTownBuilding = null;
        // Entry layout: [0] building config sid, [1] already produced, [2] total to produce, [3]
        // start time, [4] needed time. The config's detail type picks the defence tile: JuMa uses
        // index 0 and Bower uses index 1.
        MapBuildingConfig buildingConfig = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(buildingSid);
        switch (buildingConfig.MapBuildingDetailType)
        {
            case MapBuildingDetailType.JuMa:
                curTownBuilding = tileTownData.GetTileBuildingDataByIndex(TownBuildingType.CityDefence, 0) as TileTownBuilding_CityDefenceData;
                break;
            case MapBuildingDetailType.Bower:
                curTownBuilding = tileTownData.GetTileBuildingDataByIndex(TownBuildingType.CityDefence, 1) as TileTownBuilding_CityDefenceData;
                break;
        }

        //招兵队列
        curTownBuilding.BuildingServceState = MapBuildingState.Building;
        // The counts and times are copied as sent. UpdateBuildingMsgQueue then reads them back
        // through the tile to build the countdown.
        curTownBuilding.ServerHadProductNum = StringUtils.Str2Int(currTownBuildQueueData.Value[1].GetValueString());
        curTownBuilding.ProductingSumNum = StringUtils.Str2Int(currTownBuildQueueData.Value[2].GetValueString());
        curTownBuilding.BuildingServceStateStartTime = StringUtils.Str2Int(currTownBuildQueueData.Value[3].GetValueString());
        curTownBuilding.BuildingStateNeedTime = StringUtils.Str2Int(currTownBuildQueueData.Value[4].GetValueString());
        //回填数据到数据地块
        UpdateTownBuildingData(curTownBuilding);
        //更新队列数据
        UpdateBuildingMsgQueue(curTownBuilding);
    }


	/// <summary>
	/// Returns null when the player has no guild or when this bsid has not been parsed yet.
	/// </summary>
	public MapBuildingData GetSociatyBuildData(int bsid)
    {
        if (!SociatySystemModel.Inst.HasSociaty() || !MySociatyBuildList.ContainsKey(bsid) )
        {
            return null;
        }
        return MySociatyBuildList[bsid];
    }

     /// <summary>
    /// 获取建筑数据列表
    /// </summary>
	public MapBuildingData GetTownBuildData(long townSid, long bsid, int buildingIndex)
    {
        // Returns null when the player has no guild or the town or type is absent. The index
        // itself is not checked, so a missing index throws KeyNotFoundException.
        if (!SociatySystemModel.Inst.HasSociaty() || !MyTownBuildDic.ContainsKey(townSid) || !MyTownBuildDic[townSid].ContainsKey((TownBuildingType) bsid) )
        {
            return null;
        }
        return MyTownBuildDic[townSid][(TownBuildingType)bsid][buildingIndex];
    }

    public List<MapTileBuildingData> GetRoleBuildDataList(int sid)
    {
        // Returns a new empty list when nothing is cached, the cache is empty, or the cache
        // belongs to another sid.
        if (m_MyRoleBuildList != null && m_MyRoleBuildList.Count > 0 && m_MyRoleBuildList[0].InfoSid == sid)
        {
            return m_MyRoleBuildList;
        }
        else
        {
            return new List<MapTileBuildingData>();
        }
    }


    
	/// <summary>
    /// 获取自己当前地块视野范围内的所有城市建筑数据列表
	/// </summary>
	public List<MapTileData> GetNowAreaTownBuildList()
	{
		// Keeps every tile from MapModel that is a MapTileBuildingData or a subclass of it.
		var datas = MapModel.Instance.GetAllTileDataMap();
		datas = datas.FindAll(_data => 
		{
			return (_data is MapTileBuildingData);
		});
		return datas;
	}
    /// <summary>
    /// 获取自己当前地块视野范围内的所有建筑数据列表
    /// </summary>
	public List<MapTileData> GetNowAreaBuildList()
	{
		// Yields the same tiles as GetNowAreaTownBuildList: every MapTileBuildingData.
		var datas = MapModel.Instance.GetAllTileDataMap();
        datas = datas.FindAll(_data =>
        {
            if (!( _data is MapTileBuildingData))
                return false;
            return (_data is MapTileBuildingData);
        });
        return datas;
	}

    
	/// <summary>
	/// 刷新地图坐标点显示 技能范围建筑区域
	/// </summary>
	/// <param name="key">要刷新的地块坐标</param>
	public void RefreshTileDataShowForMapBuilingArea(int key)
	{
		// Works on the tile last selected in the map menu. Returns without drawing if no such tile
		// is selected or it is not a building.
		TileMapData45R selectedData = MapFuncMenuManage.Inst.lastSelectData as TileMapData45R;
		if(selectedData == null)
		{
			return;
		}
		MapTileBuildingData buildData = MapModel.Instance.GetMapTileData(selectedData.GetPosInt, true) as MapTileBuildingData;
		if(buildData == null)
		{
			return;
		}
		
		// Draws only when key lies in the selected building's area. The typed marker is drawn
		// first, and a Middle marker is added for any other type. Each call passes whether the
		// building belongs to the player's guild.
		if(buildData.GetCurrAreaPointList.Exists(_value => _value == key))
		{
			var areaDic = buildData.GetCurrareaTypeDic;
			MapEffectManage.Inst.CreateMapBuildingArea(buildData.GetPosInt, key, areaDic[key], buildData.IsMySociatyData);
			if(areaDic[key] != MapBuildingTileAreaType.Middle)
			{
				MapEffectManage.Inst.CreateMapBuildingArea(buildData.GetPosInt, key, MapBuildingTileAreaType.Middle, buildData.IsMySociatyData);
			}
		}
	}

    /// <summary>
    /// 根据建筑类型获取状态队列类型
    /// </summary>
    public MSGQueueType GetMsgQueueTypeByBuildingType(TownBuildingType buildingType)
    {
        // Same mapping as UpdateBuildingMsgQueue. Any other building type gets All.
        MSGQueueType buildingQueType = MSGQueueType.All;
        switch (buildingType)
        {
            case TownBuildingType.CityDefence:
                buildingQueType = MSGQueueType.TownCityDefence;
                break;
            case TownBuildingType.BowTower:
                buildingQueType = MSGQueueType.TownBowTower;
                break;
        }
        return buildingQueType;
    }
    
	/// <summary>
	/// 判断建筑是否能建造于该坐标
	/// </summary>
	public bool CanUsePosForMe(int u, int v)
	{
		// Packs u and v into one position int with MapUtils.UVToInt and delegates to the overload
		// below.
		return CanUsePosForMe(MapUtils.UVToInt(u, v));
	}
    public bool CanUsePosForMe(int pos)
    {
		// True unless the position falls inside the area of a town building that the player's
		// guild does not own. The loop stops at the first such hit, and with no buildings in view
		// the result is true.
		bool canUse = true;
		List<MapTileData> datas = GetNowAreaTownBuildList();
		for (int i = 0; i < datas.Count; i++)
		{
			var buildingData = datas[i] as MapTileTownBuildingData;
			if(buildingData != null && !buildingData.IsMySociatyData)
			{
				List<int> posList = buildingData.GetCurrAreaPointList;
				canUse = !posList.Exists(_pos => _pos == pos);
				
				if(!canUse)
				{
					break;
				}
			}
		}
		
		return canUse;
    }
    
    public void CancleProduct()
    {
    }
	
	/// <summary>
	/// True when the player is in a guild, their position value is not above Vice_President7, the
	/// tile passes CanBuildMapBuilding, and at least one town in the area at u,v is not owned by
	/// the player's guild.
	/// </summary>
	public bool CanBuildSociatyBuilding(MapTileView mapView, int u, int v)
	{
	    if (!SociatySystemModel.Inst.HasSociaty()) {
	        return false;
	    }
	    // Only positions whose enum value is at most Vice_President7 may build.
	    if(SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Vice_President7)
	    {
	        return false;
	    }
		MapAreaConfig cfg = MapModel.Instance.GetAreaForUV(u, v);
		// Own towns are skipped. CanBuildMapBuilding is called with isTownBuilding false and so
		// never reads the town, which means any remaining town gives the same tile-only answer.
		for (int i = 0; i < cfg.ContainTown.Length; i++)
		{
			MiniMapTownData town = MapTownModel.Instance.TownDataS[cfg.ContainTown[i]];
			if(town.SociatyUid == SociatySystemModel.Inst.GetMySociatyUid())
			{
				continue;
			}
			if(CanBuildMapBuilding(mapView, town, u, v, false))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same guild and rank checks and the same tile check. After that, the position must lie
	/// outside the area of every building in view that belongs to another guild.
	/// </summary>
	public bool CanBuildSociatyBuilding(MapTileView mapView, MiniMapTownData _town, int u, int v)
	{
	    if (!SociatySystemModel.Inst.HasSociaty()) {
	        return false;
	    }
	    if(SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Vice_President7)
	    {
	        return false;
	    }
		bool isCanBuild = CanBuildMapBuilding(mapView, _town, u, v, false);
		if(isCanBuild)
		{
			List<MapTileData> buildingDatas = GetNowAreaTownBuildList();
			for (int i = 0; i < buildingDatas.Count; i++)
			{
				var buildingData = buildingDatas[i] as MapTileBuildingData;
				// Buildings of the player's own guild never block the position.
				if(buildingData.SocUid == SociatySystemModel.Inst.GetMySociatyUid())
				{
					continue;
				}
				List<int> posList = buildingData.GetCurrAreaPointList;
				isCanBuild = !posList.Exists(_pos => _pos == MapUtils.UVToInt(u, v));
				
				if(!isCanBuild)
				{
					break;
				}
			}
		}
		
		return isCanBuild;
	}
	
	/// <summary>
	/// isTownBuilding requires the town to be one of the player's; otherwise the town is not read.
	/// The tile must pass IsNonePoint or have sprite id 250, and no tile data may already sit at
	/// its position.
	/// </summary>
	public bool CanBuildMapBuilding(MapTileView mapView, MiniMapTownData _town, int u, int v, bool isTownBuilding)
	{
		if(isTownBuilding && !_town.IsOurTown)
		{
			return false;
		}
		
		var tileData = MapModel.Instance.FindTileMapData(u, v);
		if(!TileMapData.IsNonePoint(tileData.spriteId) && tileData.spriteId != 250)
		{
			return false;
		}
		var occupant = MapModel.Instance.GetMapTileData(tileData.GetPosInt, true);
		if(occupant == null)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 建造地图建筑
	/// </summary>
	public void BuildMapBuilding(params object[] args)
	{
		// Args are positional: u, v, building config, and town or null. A null town sends 0 as the
		// town sid. No completion callback is passed.
		int u = (int)args[0];
		int v = (int)args[1];
		MapBuildingConfig  _config = (MapBuildingConfig)args[2];
		MiniMapTownData _town = (MiniMapTownData)args[3];
		GameNetBase.getNet<MapBuildingNet>().CreateMapBuilding(MapUtils.UVToInt(u, v), (int)_config.id, _town == null?0:(int)_town.SID, null);
	}
	
	/// <summary>
	/// 销毁建筑
	/// </summary>
	/// <param name="args"></param>
	public void DestroyMapBuilding(params object[] args)
    {
        // A confirm dialog shows the destroy cooldown formatted by TimeUtils. The destroy request
        // is sent only after the player confirms, and its reply is not handled.
        MapTileBuildingData building = (MapTileBuildingData)args[0];
        PopViewManager.Instance.ShowConfirmView(Lang.get("MapBuilding_Tip_18",TimeUtils.GetTimeFormatForChinese(building.CurrentDestroyCd, 4, 1)), "", "", 
		(info) =>
        {
            GameNetBase.getNet<MapBuildingNet>().DestroyMapBuilding(building.GetPosInt, (arr)=>{
            });
        });
    }
	
	/// <summary>
	/// 中止拆除建筑
	/// </summary>
	/// <param name="args"></param>
	public void CancelDestroyMapBuilding(params object[] args)
    {
		// The checks run only after the player confirms. Without a guild one tip is shown. If
		// GiveupPlayerPosition is below the player's position value, another tip is shown. Only
		// when both checks pass is the cancel sent.
		PopViewManager.Instance.ShowConfirmView(Lang.get("MapBuilding_Tip_19"), "", "", 
		(info) =>
        {
            MapTileBuildingData building = (MapTileBuildingData)args[0];
			if(!SociatySystemModel.Inst.HasSociaty())
			{
			    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_21"), 0.5f, 0, false);
			    return;
			}
			if(building.GiveupPlayerPosition < (int)SociatySystemModel.Inst.MySelf.Position)
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_20"), 0.5f, 0, false);
				return;
			}
            GameNetBase.getNet<MapBuildingNet>().CancelDestroyMapBuilding(building.GetPosInt, null);
        });
    }


    /// <summary>
    /// 从服务端获取当前城池建筑数据
    /// </summary>
    public void GetTownBuildingDataFromServce(int tsid, CallBack onComplete)
    {
        // The reply is parsed by ParseTownBuildingData before onComplete, so
        // BuildingQueueOnComplete and TownBuildingOperateSpeedUp get refreshed data inside their
        // callbacks.
        GameNetBase.getNet<MapBuildingNet>().GetTownBuildingData(tsid, (data) =>
        {
            ParseTownBuildingData(tsid, data);
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }


    /// <summary>
    /// 发送建筑类型
    /// </summary>
    public void SendBuildingOperateRequest(int tsid, int uvPos, MapBuildingOperateType operateType, CallBack onComplete)
    {
        // Passes the request to MapBuildingNet without changing local state. onComplete runs when
        // the net layer calls back.
        GameNetBase.getNet<MapBuildingNet>().RequireBuildingOperate(tsid, uvPos, operateType, () =>
        {
            if (onComplete != null)
            {
                onComplete();        
            }
  
        });
    }
    /// <summary>
    /// Same pattern as SendBuildingOperateRequest, but addressed by bsid instead of position.
    /// </summary>
    public void SendOperateInsideBuildingRequest(int tsid, long bsid, MapBuildingOperateType type, CallBack onComplete)
    {
        GameNetBase.getNet<MapBuildingNet>().OperateInsideBuilding(tsid, bsid, type, () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }

        });
    }
    /// <summary>
    /// 发送城池内招兵操作
    /// </summary>
    /// <param name="tsid">城池</param>
    /// <param name="buildingType"> 城池建筑类型 </param>
    /// <param name="index">城池建筑下标</param>
    /// <param name="num"> 操作的数量</param>
    /// <param name="operateType"> 建筑操作类型</param>
    /// <param name="onComplete">回调函数</param>
    public void SendOperateCityDefenceRequest(int tsid, TownBuildingType buildingType, int index, int num, MapBuildingOperateType operateType, CallBack onComplete)
    {
        // A zero amount sends nothing, and onComplete is never called in that case.
        if (num == 0)
        {
            return;
        }
        GameNetBase.getNet<MapBuildingNet>().OperateCityDefence(tsid, buildingType, index, num, operateType, () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }
    
   
    /// <summary>
    /// 城池建筑操作队列消耗道具进行加速吧
    /// </summary>
    /// <param name="tileTownBuildingData">建筑数据</param>
    /// <param name="psid">加速道具</param>
    /// <param name="num">加速道具数量</param>
    /// <param name="onComplete"></param>
    public void TownBuildingOperateSpeedUp(MapTileTownBuildingData tileTownBuildingData, int psid, int num, System.Action onComplete)
    {
        // After the speed-up reply, the whole town is reloaded, so the queue timers are rebuilt
        // from server data before onComplete runs.
        GameNetBase.getNet<MapBuildingNet>().TownBuildingOperateSpeedUp(tileTownBuildingData, psid, num, ()=>
        {
            GetTownBuildingDataFromServce((int)tileTownBuildingData.ParenTileTownData.InfoSid, () =>
            {
                if(onComplete != null)
                {
                    onComplete();
                }
            });
        });
    }


    public void CheckMapBuilding(int pos, int sindex)
    {
        // Reply layout: [1] GiveupPlayerPosition, which CancelDestroyMapBuilding compares against,
        // [2] army count, [3] page count, [4] and [5] donate values; index 0 is not read. Nothing
        // is written if the tile at pos is not a building.
        GameNetBase.getNet<MapBuildingNet>().GetBuildingInfo(pos, sindex, (arr) =>
        {
            var erlArr = arr as ErlArray;
            var mapD = MapModel.Instance.GetMapTileData(pos, true);
            var mapDate = mapD as MapTileBuildingData;
            if (mapDate != null)
            {
                mapDate.GiveupPlayerPosition = StringUtils.Str2Int(erlArr.Value[1].GetValueString());
                mapDate.defArmyNum = StringUtils.Str2Int(erlArr.Value[2].GetValueString());//当前部队数量
                mapDate.defArmyPageNum = StringUtils.Str2Int(erlArr.Value[3].GetValueString());//当前占用页数
                mapDate.servceDonateValue = StringUtils.Str2Int(erlArr.Value[4].GetValueString());
                mapDate.servceDonateValueRepaie = StringUtils.Str2Int(erlArr.Value[5].GetValueString());
            }
           
        });
    }
    
    /// <summary>
    /// 召回地图建筑驻守
    /// </summary>
    public void MapBuildingArmyRecall(int formationSid)
    {
        // Acts only if the formation has a queue entry. Its Arg is cast to MapArmyData, and the
        // army's end position is kept as a string for the lookup after recall.
        MSGQueueItemData msgQueueData = MSGQuequeManager.Inst.GetMSGQueue(formationSid, MSGQueueType.Formation);
        if (msgQueueData != null)
        {
            MapArmyData _ArmyData = (MapArmyData)msgQueueData.Arg;
            string endPos = _ArmyData.endPosInt.ToString();
            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Recall_Tip_3"), "", "", (objs) =>
            {
                GameNetBase.getNet<MapBuildingNet>().MapArmyRecall(_ArmyData.armySid, _ArmyData.endPosInt, (msg) =>
                {
                    GameAudioManager.Inst.PlayAudioByID(94, false, null);//战报:召回音效
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_Recall_Tip_4"), 0.5f, 0f, false);
                    //移除队列
                    MSGQueueItemData tempqueueData = MSGQuequeManager.Inst.GetMSGQueue(_ArmyData.armySid, MSGQueueType.Formation);
                    // The queue entry is removed only while it still shows building defense. The
                    // recall view is then refreshed, or closed when no other own army still
                    // defends that end position.
                    if (tempqueueData != null && (((MapArmyData)tempqueueData.Arg).State == FormationState.MapBuidingDefense))
                    {
                        MSGQuequeManager.Inst.RemoveFromMSGQueue(_ArmyData.armySid, MSGQueueType.Formation);
                    }

                    List<int> dataList = MapFuncMenuManage.Inst.GetMineArmyIds(endPos, FormationState.MapBuidingDefense);
                    if (dataList.Count <= 0)
                    {
                        //没有可召回部队
                        FormationRecallModel.Instance.CloseView();
                        return;
                    }
                    FormationRecallModel.Instance.RefreshView(dataList);
                });
            });
        }
    }

    public void SocArmamentAtk(MapTileBuildingData _buildData, MapTileRoleData roledata, CallBack _callback)
    {
        // Sends a strike from the building position to the target city position. _callback runs
        // when the server replies.
        GameNetBase.getNet<MapBuildingNet>().AtkFlyOtherCity(_buildData.GetPosInt, roledata.GetPosInt, (msg) =>
        {
            if(_callback != null)
            {
                _callback();
            }
        });
    }
    
    /// <summary>
    /// 是否在社团召集令tip范围内
    /// </summary>
    /// <param name="armySid"></param>
    /// <returns></returns>
	public bool IsInSocMustereArea(int armySid)
	{
		// Collects buildings in view that belong to the player's own guild and whose config effect
		// is SocMustere. With none of them, the answer is false.
		if(!SociatySystemModel.Inst.HasSociaty())
		{
			return false;
		}
		var mUid = SociatySystemModel.Inst.GetMySociatyUid();
		var builds = GetNowAreaBuildList().FindAll(_bdata =>
		{
			var socBuild = _bdata as MapTileSocBuildingData;
			if(socBuild == null)
			{
				return false;
			}
		    if (socBuild.Config.effect != (int) MapBuildingEffectType.SocMustere) {
                return false;
		    }
		    if(!socBuild.SocUid.Equals(mUid))
			{
				return false;
			}
			return true;
		});
		if(builds.Count == 0)
		{
			return false;
		}
		
		List<int> posInt = new List<int>();
		
		var uv = MapModel.Instance.myCityMapPos;
		// Throws if the army sid has no formation. Only a formation staying in the city gets
		// positions to test, namely the city's tiles from MapModel. In any other state the list
		// stays empty and the method returns false.
		var fromation = FormationManager.Instance.FormationDic[armySid];
		if(fromation.CurrentState == FormationState.StayInCity)
		{
			posInt = MapModel.Instance.GetCityAllPosInt((int)MapModel.Instance.MyCityPosX, (int)MapModel.Instance.MyCityPosY);
		}

	    // Returns true as soon as any city tile lies inside the area of any rally building.
	    for (int i = 0; i < posInt.Count; i++)
	    {
            int _tpos = posInt[i];
            for (int j = 0; j < builds.Count; j++)
            {
                var area = (builds[j] as MapTileBuildingData).GetCurrAreaPointList;
                if (area.Exists(_v => _v == _tpos))
                {
                    return true;
                }
            }
        }

		return false;
	}

	/// <summary>
	/// Armament attack mode is on exactly while a building is selected.
	/// </summary>
	public bool IsInSocArmamentAtk
	{
		get
		{
			return selectSocArmamentData != null;
		}
	}
	
	public MapTileBuildingData selectSocArmamentData
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Only a building with the SocArmament effect enters the mode. This must be called before
	/// OnTileClick, which reads the selection without a null check.
	/// </summary>
	public void EnterSocArmamentAtk(MapTileBuildingData _data)
	{
		if(_data == null || _data.BuildingEffectType != MapBuildingEffectType.SocArmament)
		{
			return;
		}
		this.selectSocArmamentData = _data;
		MapEffectManage.Inst.EnterSocArmamentAtk(this.selectSocArmamentData);
	}
	
	public void QuiteSocArmamentAtk()
	{
		// The effects manager is told first, while the selection is still set, and then the
		// selection is cleared.
		MapEffectManage.Inst.QuiteSocArmamentAtk(this.selectSocArmamentData);
		this.selectSocArmamentData = null;
	}
	
	public void OnTileClick(MapTileView _mapview, int u, int v)
	{
		// A click outside the selected building's area, or on a tile that is not a player city,
		// leaves attack mode. A friendly city only shows a tip and keeps the mode on.
		int key = MapUtils.UVToInt(u, v);
		var area = this.selectSocArmamentData.GetCurrAreaPointList;
		if(!area.Exists(_v => _v == key))
		{
			QuiteSocArmamentAtk();
			return;
		}
		
		TileMapData45R _tileData = MapModel.Instance.FindTileMapData(u, v);
		if(!TileMapData.IsPlayerCity(_tileData.spriteId))
		{
			QuiteSocArmamentAtk();
			return;
		}
		
		var _tiledata = MapModel.Instance.GetMapTileData(_tileData.GetPosInt, true);
		if(_tiledata is MapTileRoleData && (_tiledata as MapTileRoleData).OtherplayerInfo.IsFriend)
		{
			PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_7"), 0.5f, 0, false);
			return;
		}
		
		PopViewManager.Instance.ShowConfirmView(Lang.get("MapBuilding_Tip_6"), "", "", (_args) => {
			// The tile is read again after the player confirms, since it may have changed while
			// the dialog was open. Only role tiles are attacked, and QuiteSocArmamentAtk runs when
			// the server replies.
			var mtdata = MapModel.Instance.GetMapTileData(_tileData.GetPosInt, true);
			if(mtdata == null)
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_8"), 0.5f, 0, false);
				return;
			}
			MapTileBuildingData bdata = this.selectSocArmamentData;
			if(mtdata is MapTileRoleData)
			{
				SocArmamentAtk(bdata, (mtdata as MapTileRoleData), QuiteSocArmamentAtk);
			}
		});
	}

    /// <summary>
    /// Holds the latest fight sid list until UpdateFightingSids processes it.
    /// </summary>
    private ErlArray _tempArray;

    public void UpdateFightSids(ErlArray array)
    {
        _tempArray = array;
    }

    /// <summary>
    /// Rebuilds the fight state from the stored array. The own guild uid sets the guild flag, and
    /// any other entry parsed as a long is kept if it is a MapAreaTownConfig sid. Example: own uid
    /// plus two sids of which one has a config gives flag true, list count 1, defence count 1.
    /// </summary>
    public void UpdateFightingSids()
    {
        ErlArray array = _tempArray;
        m_bIsSociatyBuildingFighting = false;
        m_nFightMapBuildingList.Clear();

        if (array != null)
        {
            for (int i = 0; i < array.Value.Length; i++)
            {
                string sid = array.Value[i].GetValueString();
                if (sid == SociatySystemModel.Inst.GetMySociatyUid())
                {
                    m_bIsSociatyBuildingFighting = true;
                }
                else
                {
                    long sID = StringUtils.Str2Long(sid);
                    if (ConfigManager.Instance.IsExistConfigFromDic<MapAreaTownConfig>(sID))
                    {
                        m_nFightMapBuildingList.Add(sID);
                    }
                }
            }
        }
        UpdateFightingBuildingData(m_nFightMapBuildingList.Count);
    }

    /// <summary>
    /// Sets the guild flag directly and recomputes the counts from the current town list.
    /// </summary>
    public void UpdateSociatyFightingState(bool state)
    {
        m_bIsSociatyBuildingFighting = state;
        UpdateFightingBuildingData(m_nFightMapBuildingList.Count);
    }

    public bool CheckMapBuildingIsFightingByCitySid(long sid)
    {
        return m_nFightMapBuildingList.Contains(sid);
    }

    /// <summary>
    /// Adding does not check for duplicates, so the same sid can be listed and counted twice.
    /// Removal drops one occurrence, and removing a sid that is not listed does nothing.
    /// </summary>
    public void UpdateMapBuildingFightState(long id, bool state)
    {
        if (state)
        {
            if (ConfigManager.Instance.IsExistConfigFromDic<MapAreaTownConfig>(id))
            {
                m_nFightMapBuildingList.Add(id);
            }
        }
        else
        {
            if (m_nFightMapBuildingList.Contains(id))
            {
                m_nFightMapBuildingList.Remove(id);
            }
        }
        UpdateFightingBuildingData(m_nFightMapBuildingList.Count);
    }
    
    private int m_nDefenceNum;
    private int m_nAttackNum;
    /// <summary>
    /// The defence count becomes the number of towns under attack, but only while the player is in
    /// a guild. The attack count is reset to 0 on every such update.
    /// </summary>
    public void UpdateFightingBuildingData(int num)
    {
        if (SociatySystemModel.Inst.HasSociaty())
        {
            m_nDefenceNum = num;
            m_nAttackNum = 0;
        }
    }

    /// <summary>
    /// Zeroes both counts and dispatches MapBuildingUpdate so listeners refresh. The next fight
    /// update sets the defence count again.
    /// </summary>
    public void ClearFightCityDefenceRedPoint()
    {
        m_nDefenceNum = 0;
        m_nAttackNum = 0;
        Main.Inst.GlobalEvent.DispatchEvent(eName.MapBuildingUpdate);
    }

    public bool CheckHasDefenceBuilding()
    {
        return (SociatySystemModel.Inst.HasSociaty() && (m_nDefenceNum > 0));
    }

    /// <summary>
    /// Unlike the other checks, this one does not require guild membership.
    /// </summary>
    public bool CheckIsDefencing()
    {
        return (m_bIsSociatyBuildingFighting || (m_nFightMapBuildingList.Count > 0));
    }

    public bool CheckHasAttackBuilding()
    {
        return (SociatySystemModel.Inst.HasSociaty() && (m_nAttackNum > 0));
    }

    public bool CheckUnionBuildingIsFighting()
    {
        return (SociatySystemModel.Inst.HasSociaty() && m_bIsSociatyBuildingFighting);
    }

    public bool CheckHasFightingBuilding()
    {
        return (CheckHasAttackBuilding() || CheckHasDefenceBuilding());
    }

    /// <summary>
    /// Runs the base cleanup, then drops the static reference so Instance creates a new model.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        instance = null;
    }
    }
}
