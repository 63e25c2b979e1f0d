/*
 * Represents a monster on a map tile. Server data supplies the monster uid, and the config sid is
 * derived from that uid; the config is then loaded lazily and drives the name, level, icon, menu
 * entries and attack rules. The menu always offers a view entry, and it adds single or team attack
 * according to the config flags. A single attack passes a level or cost gate and then opens
 * formation selection; the chosen formation either plays a simulated march on the dummy map or
 * sends a real march through OnGongJi. A team attack fetches the teams at this point and then
 * opens the team creation window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Net.Erl;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Time;
using HonorFore.Asset;
namespace GameLib
{
	/// <summary>
	/// 怪物
	/// </summary>
	public class MapTileMonsterData : MapTileData
	{
		/// <summary>
		/// Cache for Config, keyed by InfoSid, so InfoSid must be set by HandleServceData before
		/// Config is first read.
		/// </summary>
		private MapMonsterConfig config;

		public long InfoUid;
		public override MapInfoType Type {
			get {
				return MapInfoType.monster; }
		}

		public MapMonsterConfig Config {
			get {
				// The ?? assignment caches only a non-null result, so a missing config is looked
				// up again on every access.
				return config ?? ( config = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig> (InfoSid, null) );
			}
		}

		public MapMonsterType MonsterType {
			get {
				return (MapMonsterType)Config.type;
			}
		}

		public MapMonsterQuality MonsterQuality {
			get {
				return (MapMonsterQuality)Config.quality;
			}
		}

		public override string Name {
			get {
				return Config.name;
			}
		}

		public override int Lv {
			get {
				return Config.Lv;
			}
		}

		private string icon;

		public override string UIIconPath {
			get {
				// Built once from the terrain icon directory plus the config icon name; a later
				// change of TreeainType does not change the cached path.
				return icon ?? (icon = MapModel.Instance.GetIconPath (TreeainType,true) + Config.icon);
			}
		}

		public override void HandleServceData (ErlArray arr)
		{
			base.HandleServceData (arr);
			spriteId = 100;
			// Element 1 of the server array is the monster info, whose element 1 is the uid sent
			// as a string.
			ErlArray monsterInfoArr = arr.Value [1] as ErlArray;
			InfoUid = StringUtils.Str2Long (monsterInfoArr.Value [1].GetValueString ());
			// The config sid is not sent; GameUtils derives it from the uid.
			InfoSid = (int)GameUtils.GetMonsterSidForUid (InfoUid);
		}

		/// <summary>
		/// 显示的菜单
		/// </summary>
		/// <returns>The tile func list.</returns>
		/// <param name="_u">U.</param>
		/// <param name="_v">V.</param>
		public override List<PlayerMapFunc> GetTileFuncList (int _u, int _v)
		{
			List<PlayerMapFunc> listFunc = new List<PlayerMapFunc> ();
			listFunc.Add (PlayerMapFunc.ChaKan);
			// The view entry is always present; single attack and team attack are each gated by a
			// config flag.
			if (Config.IsSingleAttack) {
				listFunc.Add (PlayerMapFunc.GongJi);
			}

			if (Config.IsTeamAttack) {
				// For GongHuiShengJie monsters, team attack is offered only when the player's
				// sociaty monsterID equals this config's id; other types get it whenever the flag
				// is set.
				if (MonsterType == MapMonsterType.GongHuiShengJie) {
					// Reads the field config directly; it is already filled because Config was
					// read a few lines above.
					if (SociatySystemModel.Inst.MySociatyData.monsterID == config.id) {
						listFunc.Add (PlayerMapFunc.JiJieGongJi);
					}	
				} else {
					listFunc.Add (PlayerMapFunc.JiJieGongJi);	
				}
			}

			return listFunc;
		}

		/// <summary>
		/// Client-side march for the dummy map: draws an outgoing march, waits the travel time,
		/// asks the server to resolve the fight, and on success draws the way home and empties the
		/// tile.
		/// </summary>
		private void DummyMapFightMonster(int formationIndex)
		{
			MapArmyData marchData = new MapArmyData ();
			marchData.userUid = PlayerModel.Inst.Uid;
			marchData.ServerState = FormationServerState.March;
			marchData.startTime = TimeKit.GetSecondTime ();
			// Travel time in seconds, so endTime = startTime + needTime, e.g. 1000 + 30 = 1030.
			int needTime = MapModel.Instance.ArmyMoveToPiontCostTime (formationIndex, new Vector2 (u, v));
			marchData.endTime = marchData.startTime + needTime;
			marchData.startPos = MapModel.Instance.myCityMapPos;
			marchData.endPos = new Vector2 (u, v);
			marchData.originalEndPos = new Vector2 (u, v);
			marchData.UseSpeedItemCount = 0;
			marchData.TeamUID = "0";
			marchData.endPosype = MapInfoType.monster;
			marchData.BaseSpeed = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.FormationBaseSpeed));
			LineManager.Inst.UpMapMarchData (marchData);
			Main.Inst.GlobalEvent.DispatchEvent (eNameUI.UpdateArmyLine);
			TimerManager.AddTimer (needTime, () => {
				//战斗
				if (this == null) {
					return;
				}
				GameNetBase.getNet<MapNet>().AttackDummyMonstor((result)=>{
					if (!result)
					{
						return;
					}

					MapArmyData returnData = new MapArmyData ();
					returnData.userUid = PlayerModel.Inst.Uid;
					returnData.ServerState = FormationServerState.March_GoBack;
					returnData.startTime = TimeKit.GetSecondTime ();
					// The return trip reuses the outbound duration instead of computing a new one.
					returnData.endTime = returnData.startTime + needTime;
					returnData.startPos = new Vector2(u,v);
					returnData.endPos = MapModel.Instance.myCityMapPos;
					returnData.originalEndPos = MapModel.Instance.myCityMapPos;
					returnData.UseSpeedItemCount = 0;
					returnData.TeamUID = "0";
					returnData.endPosype = MapInfoType.monster;
					returnData.BaseSpeed = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.FormationBaseSpeed));
					LineManager.Inst.UpMapMarchData (returnData);
					Main.Inst.GlobalEvent.DispatchEvent (eNameUI.UpdateArmyLine);

					// The monster tile is replaced locally by an empty tile, and the map-point
					// event carries only that tile.
					var emptyTile = MapTileData.CreateData(u,v,0,true);
					MapModel.Instance.UpdateTileDataMap(emptyTile);
					Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint,new List<MapTileData>(){emptyTile});

					// Clears the guide's wait-for-march flag once the simulated fight has
					// succeeded.
					TriggerGuideModel.Instance.IsWaitMarch=false;
				});
			}, true);
		}

		/// <summary>
		/// 执行菜单方法
		/// </summary>
		/// <returns><c>true</c>, if tile function was used, <c>false</c> otherwise.</returns>
		/// <param name="mapView">Map view.</param>
		/// <param name="type">Type.</param>
		public override bool UseMapTileFunction (MapTileView mapView, PlayerMapFunc type, params object[] args)
		{
			// Returns false only when an attack gate or the team participation check fails; every
			// other path returns true even though its work goes on in callbacks.
			switch (type) {
			case PlayerMapFunc.ChaKan:
				ShowWindowManager.Instance.OpenUI (Def.eWindowType.MapMonsterInfoWindow, ELoadType.Default, new object[]{ this });
				break;
			case PlayerMapFunc.GongJi:
				switch (MonsterQuality) {
				case MapMonsterQuality.Normal:
					// A normal monster needs the previous level of the same type already killed;
					// e.g. a level 5 monster needs level 4, otherwise a tip is shown and false is
					// returned.
					if (!MapModel.Instance.IsKilledMonsterLv (MonsterType, Config.Lv - 1)) {
						PopViewManager.Instance.ShowFloatView (Lang.get ("Map_MonsterKill_Tip", Config.Lv - 1, Config.name, Config.Lv));
						return false;
					}
					break;
				case MapMonsterQuality.Elite:
					// Config.cost holds the item sid at [0] and the count at [1]; a shortage of a
					// resource-type cost also opens the resource-shortage prompt.
					ItemData _cost = ItemData.GetNewItemData (Config.cost[0], null, (int)Config.cost[1]);

					if (!BagManager.Inst.CheckItemCountEoungh (_cost, !_cost.IsResType, Lang.get ("Map_Army_Tip20"))) {
						if (_cost.IsResType) {
							CommonModel.Inst.ResNotEought ((ResType)(int)_cost.sid, Lang.get ("Map_Army_Tip3"));
						}
						return false;
					}
					break;
				}

				MapFuncMenuManage.Inst.HideFuncMenu (true, true);
				ShowWindowManager.Instance.OpenUI (Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.GoToBattle, new CallBack<int> (formationIndex => {

					if (MapModel.Instance.DummyMap) {
						DummyMapFightMonster(formationIndex);
						return;
					}

					FormationData formationData = FormationManager.Instance.FormationDic [formationIndex];
					MapFuncMenuManage.Inst.ForamtionStateCheck (formationData, type, () => {
						// Checked again when the formation is chosen, because the tile can
						// disappear while the player is picking.
						if (MapModel.Instance.GetMapTileData (GetPosInt, true) == null) {
							PopViewManager.Instance.ShowFloatView (Lang.get ("SelectFormtion_Tip_1"));
							return;
						}

						switch (MonsterQuality) {
						case MapMonsterQuality.Normal:
								// Normal monsters spend cost[0] as a resource of amount cost[1],
								// but only after the server accepts the march.
								OnGongJi (formationIndex, GetPosInt.ToString (), () => {
									PlayerModel.Inst.UseCoinResource ((ResType)(int)Config.cost [0], (int)Config.cost [1]);
								});
							break;
						case MapMonsterQuality.Elite:
							var _cost = ItemData.GetNewItemData (Config.cost[0], null, (int)Config.cost[1]);

							// Elite monsters ask for confirmation first and remove the item only
							// after the server accepts the march.
							PopViewManager.Instance.ShowConfirmView (Lang.get ("Map_Army_Tip19", Name, _cost.count, _cost.name), "", "", (obj) => {
								OnGongJi (formationIndex, GetPosInt.ToString (), () => {
									BagManager.Inst.RemoveItemData (_cost, _cost.count, true);
								});
							});

							break;
						}
					});
				}), this, mapView, type);
				break;
			case PlayerMapFunc.JiJieGongJi:
				var info = TeamInfo.GetTeamInfoByMapTileData (this);

				if (!info.IsMeetParticipateCondition (true)) {
					return false;
				}
				// The team creation window's refresh callback repeats the same point query and
				// hands the reply to the window's Call.
				GameNetBase.getNet<TeamNet>().GetPointTeamInfo(TeamSample.GetTeamSample (GetTeamSampleConfigSid()).TeamType, MapUtils.UVToStr(u,v), (erlarr) => {
					TeamCreatWindow.OpenWindow(info,erlarr, (Call) => {
						GameNetBase.getNet<TeamNet>().GetPointTeamInfo(TeamSample.GetTeamSample (GetTeamSampleConfigSid()).TeamType, MapUtils.UVToStr(u,v), erl => {
							if(Call != null )
								Call(erl);
						});
					});
				});

				break;
			}

			return true;
		}




		/// <summary>
		/// On the server reply it closes formation selection, marks the formation as marching and
		/// only then runs the callback, so costs are charged only after a reply.
		/// </summary>
		protected void OnGongJi (int formationIndex, string pos, CallBack _callback)
		{
			GameNetBase.getNet<MapNet> ().ArmyToMonsterRes (formationIndex, pos, (msg) => { 
				Main.Inst.GlobalEvent.DispatchEvent (eNameUI.CloseSelectFormation);
				FormationManager.Instance.FormationDic [formationIndex].UpdateState (FormationState.March);
				if (_callback != null) {
					_callback ();
				}
			});
		}

		public override long GetTeamSampleConfigSid()
		{
			return Config.TeamId;
		}

		public override TeamSampleConfig TeamConfig
		{
			get
			{
				if (m_TeamConfig == null)
				{
					// Cached in m_TeamConfig after the first successful lookup, using the config's
					// TeamId.
					m_TeamConfig = ConfigManager.Instance.GetConfigFromDic<TeamSampleConfig> (GetTeamSampleConfigSid(), null);
				}
				return m_TeamConfig;
			}
		}
	}
}
