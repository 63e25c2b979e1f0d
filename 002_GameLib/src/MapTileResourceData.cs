/*
 * Represents a resource tile and the army collecting on it. Server data sets the config sprite id
 * and builds armyData, registers it with MapModel, and fills OwnerInfo when the army is the
 * player's own. The collect-rate methods use the army's server-sent additions when an army is
 * present, and otherwise estimate through AddAttrModel from the config's base output. The menu
 * depends on who holds the tile. Its actions view info, recall the player's own collecting army,
 * spy on another army, or send a formation to the tile. When the owner or the addition data is
 * missing, the tile first fills it from GetMapResInfo.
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
	public class MapTileResourceData : MapTileData
	{
		/// <summary>
		/// Cache keyed by spriteId; once filled it keeps the config for whatever spriteId was
		/// current at the first read.
		/// </summary>
		private MapResourseConfig config;

		public override MapInfoType Type {
			get {
				return MapInfoType.resource; }
		}
		

		public MapResourseConfig Config {
			get {
				if (config == null) {
					config = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig> (spriteId, null); 
				}
				return config;
			}
		}

		private string icon;

		/// <summary>
		/// Filled locally for the player's own army, otherwise by a GetMapResInfo reply; null until
		/// then.
		/// </summary>
		public OtherPlayerInfoData OwnerInfo;


		public ResType MapResType {
			get {
				// Config.output holds the resource type at [0] and the base output at [1].
				return (ResType)(int)Config.output [0];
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
	        
		public override string UIIconPath {
			get {					
				return icon ?? (icon = MapModel.Instance.GetIconPath(TreeainType,false) + Config.UIIcon);
			}

		}

		public virtual int GetAmryCollectBaseSpeed()
		{
			return GetAmryCollectBaseSpeedAction ();
		}

		/// <summary>
		/// With no army, the base output goes through AddAttrModel with only the social tech and
		/// activity buff sources for the small town. With an army, it is output[1] × (1 + army base
		/// addition), e.g. 100 × 1.25 = 125, truncated to int.
		/// </summary>
		private int GetAmryCollectBaseSpeedAction()
		{
			if (armyData == null) {
				ResType resType = (ResType)(int)Config.output [0];
				int InfluenceAdd = (int)Config.output [1];
				List<AddAttrSource> sources = new List<AddAttrSource> ();
				sources.Add (AddAttrSource.SocialTech);
				sources.Add (AddAttrSource.ActivityBuff);
				var AllFluenceListForSource = AddAttrModel.Instance.GetAllfluenceListForSource(sources);
				return (int)AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(InfluenceAdd, resType, GetSmallTownSid, AllFluenceListForSource, false);
			}
			float collectSpeed = ((int)Config.output [1]) * (1 + armyData.collectBaseAddition ());

			return (int)collectSpeed;
		}

		/// <summary>
		/// 获取产量信息.
		/// </summary>
		public List<MileTileAttr> GetArmyCollectAddAttr()
		{
			// Produces one entry per AddAttrSource value that has a positive constant or percent
			// bonus in the area town.
			ResType resType = (ResType)(int)Config.output[0];
			List<MileTileAttr> tmpList = new List<MileTileAttr>();
			var values = Enum.GetValues(typeof(AddAttrSource));
			List<AddAttrSource> sources = new List<AddAttrSource>();
			for (int i = 0; i < values.Length; ++i)
			{
				// The list is reused, so it is cleared each pass so that every query sees exactly
				// one source.
				sources.Clear();
				var value = (AddAttrSource)values.GetValue (i);
				sources.Add(value);
				var bonus = AddAttrModel.Instance.GetAddAttrInTown (resType, GetAreaTownSid, sources);

				if (bonus.Key > 0 || bonus.Value > 0) {
					MileTileAttr mileTileAttr = new MileTileAttr ();
					mileTileAttr.source = value ;
					mileTileAttr.AddConstant = bonus.Key;
					// The model gives the percent in ten-thousandths; AddPercent is a fraction.
					mileTileAttr.AddPercent = bonus.Value / 10000;
					tmpList.Add (mileTileAttr);
				}
			}
			return tmpList;
		}
			

		public  virtual int GetAmryCollectSpeedAdditionFortype(int additiontype)
		{
			return GetAmryCollectSpeedAdditionFortypeAction (additiontype);
		}

		private int GetAmryCollectSpeedAdditionFortypeAction(int additiontype)
		{
			// additiontype 0 takes all sources, 1 activity, 2 tech; any other value leaves the
			// list empty. Here the final flag passed is true, whereas the local estimate passes
			// false.
			if (armyData == null) {
				ResType resType = (ResType)(int)Config.output [0];
				int InfluenceAdd = (int)Config.output [1];
                // 0:总产量 1:活动 2:科技 3：土地
                List<AddAttrSource> sources = new List<AddAttrSource>();
                if (additiontype == 0)
                {
                    sources = AddAttrModel.Instance.GetAllfluenceListForSource(null);
                }
                else if (additiontype == 1)
                {
                    sources.Add(AddAttrSource.ActivityBuff);
                }
                else if (additiontype == 2)
                {
                    sources.Add(AddAttrSource.SocialTech);
                }
				return (int)AddAttrModel.Instance.GetFinalCollectRateAfterInfluence (InfluenceAdd, resType, GetAreaTownSid, sources, true);
			}
			// With an army, this is output[1] × that army's addition at index additiontype, e.g.
			// 200 × 0.1 = 20.
			float collectSpeed = ((int)Config.output [1]) * (armyData.collectAdditionList[additiontype]);

			return (int)collectSpeed;
		}

		public virtual int GetLocalAmryCollectSpeedAdditionFortype(int additiontype)
		{
			return GetLocalAmryCollectSpeedAdditionFortypeAction (additiontype);
		}

		/// <summary>
		/// 本地预估算
		/// </summary>
		private int GetLocalAmryCollectSpeedAdditionFortypeAction(int additiontype)
		{
			// Uses the same source selection but always asks the model, ignoring armyData.
			int InfluenceAdd = (int)Config.output [1];
			ResType resType = (ResType)(int)Config.output [0];
            // 0:总产量 1:活动 2:科技 3：土地
            List<AddAttrSource> sources = new List<AddAttrSource>();
            if (additiontype == 0) {
                sources = AddAttrModel.Instance.GetAllfluenceListForSource(null);
            } else if (additiontype == 1) {
                sources.Add(AddAttrSource.ActivityBuff);
            } else if (additiontype == 2) {
                sources.Add(AddAttrSource.SocialTech);
            }
            return (int)AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(InfluenceAdd, resType, GetAreaTownSid, sources, false);
		}

		public override void HandleServceData (ErlArray arr)
		{
			base.HandleServceData (arr);

			// Element 1 holds the tile type, the sprite id and the army array; the army is parsed
			// only for resource types.
			ErlArray BattleFormationInfoArr = arr.Value [1] as ErlArray;
			int index = 0;

			MapInfoType mapType = (MapInfoType)StringUtils.Str2Int (BattleFormationInfoArr.Value [index++].GetValueString ());

			if (mapType == MapInfoType.resource) {
				spriteId = StringUtils.Str2Int (BattleFormationInfoArr.Value [index++].GetValueString ());

				// Army fields are [0] user uid, [1] army sid, [2] start time, [3] end time and [4]
				// bear.
				ErlArray armyDataArr = BattleFormationInfoArr.Value [index++] as ErlArray;
				var mapArmyData = new MapArmyData ();
				mapArmyData.userUid = armyDataArr.Value [0].GetValueString ();
				mapArmyData.armySid = StringUtils.Str2Int (armyDataArr.Value [1].GetValueString ());
				mapArmyData.startTime = StringUtils.Str2Int (armyDataArr.Value [2].GetValueString ());
				mapArmyData.endTime = StringUtils.Str2Int (armyDataArr.Value [3].GetValueString ());
				mapArmyData.bear = StringUtils.Str2Int (armyDataArr.Value [4].GetValueString ());
				mapArmyData.endPos = new Vector2 (u, v);
				mapArmyData.ServerState = FormationServerState.Collect;
				mapArmyData.endPosype = mapType;
				mapArmyData.endPosInfo = spriteId;
				// Only the player's own army gets its owner filled here; other owners come later
				// from GetMapResInfo.
				if (mapArmyData.IsMineArmy) {
					OwnerInfo = PlayerModel.Inst.GetPlayerInfoData ();
				}
				armyData = mapArmyData;

				MapModel.Instance.UpdataMapArmyData (mapArmyData);
			}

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
			// An empty tile offers the attack/collect entry. Friendly armies get only the view
			// entry.
			if (armyData == null) {
				listFunc.Add (PlayerMapFunc.GongDaZiYuan);
			} else if (armyData.IsMineArmy) {
				// The player's own army gets recall, an enemy army gets spy plus attack, and an
				// ally army gets neither.
				listFunc.Add (PlayerMapFunc.CaiJiZhaoHui);
			} else if (!armyData.IsFriendArmy) {
				listFunc.Add (PlayerMapFunc.ZhengCha);
				listFunc.Add (PlayerMapFunc.GongDaZiYuan);
			}
			return listFunc;
		}

		/// <summary>
		/// 执行菜单方法
		/// </summary>
		/// <returns><c>true</c>, if tile function was used, <c>false</c> otherwise.</returns>
		/// <param name="mapView">Map view.</param>
		/// <param name="type">Type.</param>
		public override bool UseMapTileFunction (MapTileView mapView, PlayerMapFunc type, params object[] args)
		{
			// The menu entry name, used as the title of the spy popup.
			string tip = MapFuncMenuManage.Inst.GetFuncNameWithType (type);

			switch (type) {
			case PlayerMapFunc.CaiJiZhaoHui:
				if (armyData.IsMineArmy) {
					MSGQueueItemData MsgQuequeData = MSGQuequeManager.Inst.GetMSGQueue ((long)armyData.armySid, MSGQueueType.Formation);
					// The current collected amount is computed from the formation queue's spent
					// time before the recall view opens.
					armyData.CalcNowCollectCount (MsgQuequeData.SpendTime, num => {
						FormationRecallModel.Instance.ShowRecallView(armyData.armySid,
							new CallBack<int>(MapModel.Instance.RecallFormation_ResourceCollect),
							new Func<int, string>(MapModel.Instance.GetResourceCollect_Time),
							new Func<int, string>(MapModel.Instance.GetResourceCollect_Award));
					});
				}
				break;
			case PlayerMapFunc.ZhengCha:
				if (!armyData.IsMineArmy) {
					string _spyTip = Lang.get ("Map_Func_Tip3", ColorTools.HandlerTextAddColor (ColorTools.Qulity_red, Name));
					string playerUid = armyData.userUid;
					string point = GetPosInt.ToString ();
					// SpyOnCost is split on '+' into a resource type and an amount; the cost is
					// checked on confirmation and deducted only after the server succeeds.
					string[] costResInfo = GameUtils.GetGlobalDef (GlobalDef.SpyOnCost).Split ('+');
					var resType = (ResType)StringUtils.Str2Int (costResInfo [0]);
					var cost = StringUtils.Str2Int (costResInfo [1]);

					PopViewManager.Instance.ShowPopView (_spyTip, tip, null, Lang.get("Common_Sure"), (obj) => {
						if (!PlayerModel.Inst.CheckCoinEnough (resType, cost)) { return; }
						GameNetBase.getNet<MapNet> ().SpyCity (playerUid, point, (msg) => { 
							PlayerModel.Inst.UseCoinResource(resType, cost);
							PopViewManager.Instance.ShowFloatView (Lang.get ("Map_Func_Tip4"));
							MapEffectManage.Inst.ShowSpyEffect (u, v);
							Main.Inst.GlobalEvent.DispatchEvent (eName.SpySuccess);
						});
					}, null,
					resType,
					cost);
				}
				break;
			case PlayerMapFunc.ChaKan:
				Action ShowResInfo = () => {
					ShowWindowManager.Instance.OpenUI (Def.eWindowType.MapResouresInfoWindow, ELoadType.Default, new object[]{ this });
				};
				if (armyData != null) {
					// When owner or addition data is missing, the reply copies owner, additions,
					// bear and collect count into this army, stores the tile and opens the window;
					// the break skips the direct open below.
					if (OwnerInfo == null || armyData.collectAdditionList == null) {
						// 请求野外资源信息,就不用关联族群请求了
						GameNetBase.getNet<MapNet> ().GetMapResInfo (GetPosInt.ToString (), (msg) => {
							var resData = msg as MapTileResourceData;
							OwnerInfo = resData.OwnerInfo;
							OwnerInfo.uid = armyData.userUid;
							armyData.collectAdditionList = resData.armyData.collectAdditionList;
							armyData.bear = resData.armyData.bear;
							armyData.collectCount = resData.armyData.collectCount;
							MapModel.Instance.UpdateTileDataMap (this);
							ShowResInfo ();
						});
						break;
					}
				}
				ShowResInfo ();
				break;
			case PlayerMapFunc.GongDaZiYuan:
				// The player level must reach the config's LvLimit; e.g. a limit of 10 with a
				// player at level 8 shows a tip and returns false.
				int lv = TileMapData.GetResConfig (spriteId).LvLimit;
				if (lv > PlayerModel.Inst.Lv) {
					PopViewManager.Instance.ShowFloatView (Lang.get ("Map_ResCollect_Tip", lv));
					return false;
				}

				// The last step: the protection check, then the march; the reply closes selection,
				// leaves the protected state and marks the formation as marching.
				Action<int> CheckMineProtect = (formationIndex) => {
					MapFuncMenuManage.Inst.CheckMineProtect(() => { return PlayerModel.Inst.CheckIsProtectedState(); }, () => {
						GameNetBase.getNet<MapNet> ().ArmyToMonsterRes (formationIndex, GetPosInt.ToString (), (msg) => { 
							Main.Inst.GlobalEvent.DispatchEvent (eNameUI.CloseSelectFormation);
							PlayerModel.Inst.QuiteProtectedState();
							FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
						});
					});
				};

				CallBack<int> _callback = formationIndex => {
					if (MapModel.Instance.DummyMap)
					{
						return;
					}

					// Re-reads the tile when the formation is chosen and refuses if the current
					// occupant belongs to the player's sociaty.
					var data = MapModel.Instance.GetMapTileData (GetPosInt, true) as MapTileResourceData;
					if (data != null && data.IsMySociatyData)
					{
						PopViewManager.Instance.ShowFloatView (Lang.get ("Tips_CantAtkOurRes", data.Name));
						return;
					}

					FormationData formationData = FormationManager.Instance.FormationDic [formationIndex];
					MapFuncMenuManage.Inst.ForamtionStateCheck (formationData, type, () => {
						ResType resType = (ResType)(int)TileMapData.GetResConfig (spriteId).output [0];
						// A full warehouse for this resource asks for confirmation first;
						// confirming continues to the same march step.
						if (WarehouseModel.Inst.IsNeedOverflowCheck (resType)) {
							if (WarehouseModel.Inst.IsOverflow (resType)) {
								var popStr = Lang.get ("Map_Army_Tip22", Lang.get(resType.ToString()));
								PopViewManager.Instance.ShowConfirmView (popStr, "", "", Lang.get ("Map_Army_Tip23"), Lang.get ("Common_Cancel"), obj => {
									CheckMineProtect(formationIndex);
								});
								return;
							}
						}
						CheckMineProtect(formationIndex);
					});
				};

				if (armyData != null)
				{
					if (OwnerInfo == null || armyData.collectAdditionList == null)
					{
						GameNetBase.getNet<MapNet> ().GetMapResInfo (GetPosInt.ToString (), (msg) => {
							var resData = msg as MapTileResourceData;
							OwnerInfo = resData.OwnerInfo;
							OwnerInfo.uid = armyData.userUid;
							armyData.collectAdditionList = resData.armyData.collectAdditionList;
							armyData.bear = resData.armyData.bear;
							armyData.collectCount = resData.armyData.collectCount;
							MapModel.Instance.UpdateTileDataMap (this);

							// After the fetch, an owner who is an ally member triggers a
							// confirmation before the formation window opens.
							if (SociatyAllyModel.Instance.IsMember(OwnerInfo.uid))
							{
								PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip26"), Lang.get("Common_Title"), "", (args2) => {
									ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.GoToBattle, _callback, this, mapView, type);
								});
							}
							else
							{
								ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.GoToBattle, _callback, this, mapView, type);
							}
						});
						break;
					}
				}
				ShowWindowManager.Instance.OpenUI (Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.GoToBattle, _callback, this, mapView, type);
				break;
			}

			return true;
		}

		public override bool IsMySociatyData
		{
			get
			{
				// True only when the player has a sociaty, the owner is known, and the owner's
				// armyGroupUid equals the player's sociaty uid.
				if (!SociatySystemModel.Inst.HasSociaty()) 
				{
					return false;
				}

				if (OwnerInfo == null)
				{
					return false;
				}

				return OwnerInfo.armyGroupUid == SociatySystemModel.Inst.GetMySociatyUid();
			}
		}
	}
}
