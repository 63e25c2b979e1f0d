/*
 * Parses a society building tile from the server tuple into the shared building fields, then keeps
 * a map-building-state entry in the message queue in step with that state. Fields are read in a
 * fixed order from the second element of the tuple, and the queue entry is keyed by the tile
 * position. When the entry's timer ends, the tile is redrawn, and if the building was being
 * destroyed it is first replaced with fresh data built from the map.
 */
using System;
using System.Collections.Generic;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
namespace GameLib
{
	public class MapTileSocBuildingData : MapTileBuildingData
	{
		public override MapInfoType Type => MapInfoType.SociatyBuilding;

		public override void HandleServceData(ErlArray arr)
		{
			base.HandleServceData(arr);
			// Reads start at index 1 of the inner array and each read moves index on, so the order
			// here must match the server tuple exactly.
			ErlArray fields = arr.Value[1] as ErlArray;
			int index = 1;
			spriteId = 190;
			SocUid = fields.Value[index++].GetValueString();
			InfoSid = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			CurServerHP = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			ServerLv = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			// The server sends speed scaled by 10000; for example 2500 becomes 0.25.
			ArmyBuildingSpeed = (float)StringUtils.Str2Int(fields.Value[index++].GetValueString()) * 0.0001f;
			ArmyStartBuildingTime = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			ErlArray erlArray = fields.Value[index++] as ErlArray;
			BuildingServceState = (MapBuildingState)StringUtils.Str2Int(erlArray.Value[0].GetValueString());
			BuildingServceStateStartTime = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
			erlArray = (fields.Value[index++] as ErlArray);
			buildingServceState2 = (MapBuildingState)StringUtils.Str2Int(erlArray.Value[0].GetValueString());
			buildingServceStateTime2 = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
			erlArray = (fields.Value[index++] as ErlArray);
			currEffectUseTimes = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
			lastEffectUseTime = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
			// Only the second element of this nested array is used, as the society name.
			erlArray = (fields.Value[index++] as ErlArray);
			SocName = erlArray.Value[1].GetValueString();
			defArmyNum = StringUtils.Str2Int(fields.Value[index++].GetValueString());
			MSGQueueItemData mSGQueueItemData = new MSGQueueItemData();
			mSGQueueItemData.QueueType = MSGQueueType.MapBuidingState;
			mSGQueueItemData.SID = GetPosInt;
			mSGQueueItemData.StartTime = BuildingServceStateStartTime;
			// -1 marks that no timed state applies; only Building, Upgrading and Destorying
			// replace it below.
			mSGQueueItemData.NeedTime = -1;
			mSGQueueItemData.TimeOverDo = delegate
			{
				if (BuildingServceState == MapBuildingState.Destorying)
				{
					MapTileData item = MapTileData.CreateData(MapModel.Instance.FindTileMapData(u, v));
					MapModel.Instance.UpdateTileDataMap(item);
					List<MapTileData> list = new List<MapTileData>();
					list.Add(item);
					Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, list);
				}
				else
				{
					List<MapTileData> list = new List<MapTileData>();
					list.Add(this);
					Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, list);
				}
			};
			if (BuildingServceState == MapBuildingState.Building || BuildingServceState == MapBuildingState.Upgrading)
			{
				mSGQueueItemData.NeedTime = GetUpgradeCostTime(ServerLv);
			}
			else if (BuildingServceState == MapBuildingState.Destorying)
			{
				mSGQueueItemData.NeedTime = CurrentDestroyCd;
			}
			// The entry is kept only while time remains and a timed state applies; otherwise any
			// entry for this position is removed. Update is tried first, and the item is added
			// only when the update returns false.
			if (mSGQueueItemData.LeftTime >= 0 && mSGQueueItemData.NeedTime != -1)
			{
				if (!MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.MapBuidingState, mSGQueueItemData.SID, mSGQueueItemData))
				{
					MSGQuequeManager.Inst.AddToMSGQueue(mSGQueueItemData);
				}
			}
			else
			{
				MSGQuequeManager.Inst.RemoveFromMSGQueue(mSGQueueItemData.SID, MSGQueueType.MapBuidingState);
			}
		}
	}
}
