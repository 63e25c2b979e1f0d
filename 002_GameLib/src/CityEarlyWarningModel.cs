/*
 * Tracks which armies are heading for the player's city and which enemy player is behind each, for
 * early warnings. It keeps two maps from army to player info: one for same-server armies and one
 * for armies on other servers. Each map is rebuilt from the message queue, keeping any player info
 * already attached to an army that is still there. The server handlers then fill in values by
 * matching start position and server id against the map keys. The other-server map is rebuilt on
 * queue-change events through a listener added in the constructor and removed in Dispose. The
 * same-server map changes only when UpdateNeedDic is called, so that call must come before
 * HandlerServer.
 */
using System;
using System.Collections.Generic;
using HonorCore.Net.Erl;

namespace GameLib
{
	public class CityEarlyWarningModel : ModelBase
	{
		private static CityEarlyWarningModel instance;
		/// <summary>
		/// Created on first access; Dispose clears it, so the next access builds a new instance
		/// that registers its listener again.
		/// </summary>
		public static CityEarlyWarningModel Inst
		{
			get
			{
				if(instance == null)
				{
					instance = new CityEarlyWarningModel();
				}
				return instance;
			}
		}
		
		private CityEarlyWarningModel()
		{
			// Every queue-change event calls UpdateOtherNeedDic with the event arguments, and that
			// method ignores events for other queue types.
			HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateOtherNeedDic);
		}

		/// <summary>
		/// Builds a new map from OtherArmyState queue items whose army IsArmyGoForMe and swaps it
		/// in. Armies that have left the queue drop out. Surviving keys keep their old info, and
		/// new keys start with null info.
		/// </summary>
		public void UpdateNeedDic()
		{
			Dictionary<MapArmyData, OtherPlayerInfoData> _dic = new Dictionary<MapArmyData, OtherPlayerInfoData>();
			List<MSGQueueItemData> _resultList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.OtherArmyState);
			for (int i = 0; i < _resultList.Count; i++)
			{
				MapArmyData _data = _resultList[i].Arg as MapArmyData;
				if(_data.IsArmyGoForMe)
				{
					// armyDic stays null until the first call here, hence the null check.
					if(armyDic!=null && armyDic.ContainsKey(_data))
					{
						// The indexer is used so that a repeated queue entry for the same army
						// overwrites instead of throwing.
						_dic[_data] = armyDic[_data];
					}
					else
					{
						_dic[_data] = null;
					}
				}
			}
			armyDic = _dic;
		}

		/// <summary>
		/// Only reacts to OtherServerOtherArmyState queue changes; a call with no arguments, as from
		/// HandlerOtherServer, always rebuilds.
		/// </summary>
		public void UpdateOtherNeedDic(params object[] _Args)
		{
			if (_Args != null && _Args.Length > 0)
			{
				MSGQueueType _Type = (MSGQueueType)_Args [0];
				if (MSGQueueType.OtherServerOtherArmyState != _Type)
				{
					return;
				}
			}
			Dictionary<MapArmyData, OtherPlayerInfoData> _dic = new Dictionary<MapArmyData, OtherPlayerInfoData>();
			// Reads the other-server queue, matching the queue type checked by the filter above.
			List<MSGQueueItemData> _resultList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.OtherServerOtherArmyState);
			for (int i = 0; i < _resultList.Count; i++)
			{
				MapArmyData _data = _resultList[i].Arg as MapArmyData;
				// Only marching armies are kept. Because Add is used here, a repeated army in this
				// queue throws ArgumentException.
				if(_data.State == FormationState.March)
				{
					if(OtherServerArmyDic.ContainsKey(_data))
					{
						_dic.Add(_data,OtherServerArmyDic[_data]);
					}
					else
					{
						_dic.Add(_data,null);
					}
				}
			}
			OtherServerArmyDic = _dic;
		}

		/// <summary>
		/// Null until UpdateNeedDic runs. HasEnemyEndForMe reads null as no enemies, but
		/// HandlerServer reads its keys directly.
		/// </summary>
		public Dictionary<MapArmyData, OtherPlayerInfoData> armyDic;
		/// <summary>
		/// 其他服务器敌方部队信息
		/// </summary>
		public Dictionary<MapArmyData, OtherPlayerInfoData> OtherServerArmyDic = new Dictionary<MapArmyData, OtherPlayerInfoData>();


		/// <summary>
		/// 对于自己而言到达部队的队列是否为敌方
		/// </summary>
		/// <returns><c>true</c>, if army end for me was ised, <c>false</c> otherwise.</returns>
		/// <param name="args">Arguments.</param>
		public bool IsArmyEndForMe(params object[] args)
		{
			// The expected layout is args[0] as the queue type and args[2] as the army; args[1] is
			// not read.
			MSGQueueType _type = (MSGQueueType)args [0];
			if(MSGQueueType.OtherArmyState != _type && MSGQueueType.Formation != _type)
			{
				return false;
			}
			MapArmyData _data = args [2] as MapArmyData;
			return _data.IsArmyEndForMe;
		}

		/// <summary>
		/// Returns true for any event from the other-server queue, without inspecting the army.
		/// </summary>
		public bool IsOtherServerArmyEndForMe(params object[] args)
		{
			MSGQueueType _type = (MSGQueueType)args [0];
			if(MSGQueueType.OtherServerOtherArmyState != _type)
			{
				return false;
			}
			return true;
		}

		public bool HasEnemyEndForMe(params object[] args)
		{
			if(armyDic==null)
			{
				return false;
			}
			List<MapArmyData> _keys = new List<MapArmyData> (armyDic.Keys);
			for (int i = 0; i < _keys.Count; i++)
			{
				// The first key that is not friendly, checked with cross-server flag false, is
				// enough to return true.
				if(!_keys[i].IsFriendArmyWithCross(false))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 有没有进入其他服务器所有用户的队列
		/// </summary>
		/// <returns><c>true</c>, if other server enemy end for me was ised, <c>false</c> otherwise.</returns>
		/// <param name="args">Arguments.</param>
		public bool HasOtherServerEnemyEndForMe(params object[] args)
		{
			List<MapArmyData> _keys = new List<MapArmyData> (OtherServerArmyDic.Keys);
			for (int i = 0; i < _keys.Count; i++)
			{
				// Same check as HasEnemyEndForMe, but over the other-server map and with the
				// cross-server flag set to true.
				if(!_keys[i].IsFriendArmyWithCross(true))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 对方部队是否为收集自己队列的目标
		/// </summary>
		/// <returns><c>true</c>, if army tager for mine res1 was ised, <c>false</c> otherwise.</returns>
		/// <param name="_comparisonData">Comparison data.</param>
		public bool IsArmyTagetForMineRes1(MapArmyData _comparisonData)
		{
			// Own or friendly armies never count. Otherwise the answer is true if any own
			// Formation army in Collect state has an end position equal to this army's end or
			// start position.
			if(_comparisonData.IsMineArmy || _comparisonData.IsFriendArmy)
			{
				return false;
			}
			List<MSGQueueItemData> _resultList = MSGQuequeManager.Inst.GetMSGQueueListByType (MSGQueueType.Formation);
			MapArmyData _armyData = null;
			for (int i = 0; i < _resultList.Count; i++)
			{
				_armyData = _resultList[i].Arg as MapArmyData;
				if(_armyData.State == FormationState.Collect)
				{
					if(_comparisonData.endPos.Equals(_armyData.endPos) || _comparisonData.startPos.Equals(_armyData.endPos))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 自己的部队是否为收集对方队列的目标
		/// </summary>
		/// <returns><c>true</c>, if army go for mine res1 was ised, <c>false</c> otherwise.</returns>
		/// <param name="_comparisonData">Comparison data.</param>
		public bool IsArmyGoForMineRes1(MapArmyData _comparisonData)
		{
			// Unlike IsArmyTagetForMineRes1, this requires a marching army and compares only end
			// positions.
			if(_comparisonData.State!=FormationState.March)
			{
				return false;
			}
			if(_comparisonData.IsMineArmy || _comparisonData.IsFriendArmy)
			{
				return false;
			}
			List<MSGQueueItemData> _resultList = MSGQuequeManager.Inst.GetMSGQueueListByType (MSGQueueType.Formation);
			MapArmyData _armyData = null;
			for (int i = 0; i < _resultList.Count; i++)
			{
				_armyData = _resultList[i].Arg as MapArmyData;
				if(_armyData.State == FormationState.Collect)
				{
					if(_comparisonData.endPos.Equals(_armyData.endPos))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Each group in the reply is [startPos, [entries]]. Each entry holds state, icon,
		/// nickname, group name, power and server id at indices 0, 1, 2, 4, 5 and 6. A new info
		/// object goes to the first key whose startPosInt and armySid both match. Entries with no
		/// match are dropped, and a later match for the same army replaces an earlier one.
		/// </summary>
		public void HandlerServer(ErlArray arr)
		{
			if(arr==null)
			{
				return;
			}

			for(int i =0;i<arr.Value.Length;i++)
			{
				ErlArray _arr = arr.Value[i] as ErlArray;
				int _startPos = StringUtils.Str2Int(_arr.Value[0].GetValueString());
				ErlArray _playerArray = _arr.Value[1] as ErlArray;
				for(int j = 0;j<_playerArray.Value.Length;j++)
				{
					ErlArray _playerInfo = _playerArray.Value[j] as ErlArray;
					var _info = new OtherPlayerInfoData ();
					var _state = (FormationServerState)StringUtils.Str2Int(_playerInfo.Value[0].GetValueString());
					_info.iconid = StringUtils.Str2Int(_playerInfo.Value[1].GetValueString());
					_info.Nickname = _playerInfo.Value[2].GetValueString();
					_info.armyGroupName = _playerInfo.Value[4].GetValueString();
					// Power is parsed as a long and then stored as a formatted display string.
					_info.fightPower = GameUtils.NumToFormatString(StringUtils.Str2Long(_playerInfo.Value[5].GetValueString()));
					int _sid = StringUtils.Str2Int(_playerInfo.Value[6].GetValueString());
					List<MapArmyData> _keys = new List<MapArmyData> (armyDic.Keys);
					for (int k = 0;k < _keys.Count; k++)
					{
						MapArmyData _army = _keys[k];
						if(_army.startPosInt == _startPos &&_sid == _army.armySid)
						{
							armyDic[_army]  = _info;
							break;
						}
					}
				}
			}
		}

		public void HandlerOtherServer(ErlArray arr)
		{
			// Called with no arguments, so it passes the type filter and rebuilds the map before
			// filling it. It runs even when arr is null.
			UpdateOtherNeedDic();
			if(arr==null)
			{
				return;
			}
			
			for(int i =0;i<arr.Value.Length;i++)
			{
				ErlArray _arr = arr.Value[i] as ErlArray;
				int _startPos = StringUtils.Str2Int(_arr.Value[0].GetValueString());
				ErlArray _playerArray = _arr.Value[1] as ErlArray;
				for(int j = 0;j<_playerArray.Value.Length;j++)
				{
					ErlArray _playerInfo = _playerArray.Value[j] as ErlArray;
					var _info = new OtherPlayerInfoData ();
					var _state = (FormationServerState)StringUtils.Str2Int(_playerInfo.Value[0].GetValueString());
					_info.iconid = StringUtils.Str2Int(_playerInfo.Value[1].GetValueString());
					_info.Nickname = _playerInfo.Value[2].GetValueString();
					_info.armyGroupName = _playerInfo.Value[4].GetValueString();
					_info.fightPower = GameUtils.NumToFormatString(StringUtils.Str2Long(_playerInfo.Value[5].GetValueString()));
					int _sid = StringUtils.Str2Int(_playerInfo.Value[6].GetValueString());
					List<MapArmyData> _keys = new List<MapArmyData> (OtherServerArmyDic.Keys);
					for (int k = 0;k < _keys.Count; k++)
					{
						MapArmyData _army = _keys[k];
						if(_army.startPosInt == _startPos &&_sid == _army.armySid)
						{
							OtherServerArmyDic[_army]  = _info;
							break;
						}
					}
				}
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			// Unsubscribes and clears the singleton, so Inst will create and register a new
			// instance.
			HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateOtherNeedDic);
			instance = null;
		}
	}
}
