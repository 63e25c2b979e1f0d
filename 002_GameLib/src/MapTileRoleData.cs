/*
 * Represents a map tile occupied by another player's city and drives the actions a player can take
 * on it. HandleServceData reads the server's positional record into a new OtherPlayerInfoData,
 * picks the tile sprite and keeps the shared protection message queue in step with the record's
 * shield state. GetTileFuncList builds the action menu from whether the city is the player's own
 * or a friend's. UseMapTileFunction then runs the chosen action. Most actions open a formation
 * window with a callback that checks the formation state, sends a MapNet request and updates local
 * models only when the reply arrives.
 */
using System.Collections.Generic;
using HonorCore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.Asset;

namespace GameLib
{
    public class MapTileRoleData : MapTileData
    {
        /// <summary>
        /// Holds the city owner's details. HandleServceData replaces it as its last step, so Name,
        /// Lv, the action menu and the action checks all read whatever the latest parse stored.
        /// </summary>
        public OtherPlayerInfoData OtherplayerInfo;

        public override MapInfoType Type
        {
            get { return MapInfoType.role_show; }
        }

        public override string Name
        {
            get { return OtherplayerInfo.Nickname; }
        }

        /// <summary>
        /// Reports the owner's city level from the last parsed record rather than a level stored on
        /// the tile itself.
        /// </summary>
        public override int Lv
        {
            get { return OtherplayerInfo.cityLv; }
        }

        public override string UIIconPath
        {
            // Joins the terrain icon folder from MapModel with the player city icon name for
            // argument 0, so every city tile gets the same icon file whatever its level or skin.
            get { return MapModel.Instance.GetIconPath(TreeainType) + TileMapData.GetPalyerCityIcon(0); }
        }

        public override void HandleServceData(ErlArray arr)
        {
            // The base class reads the common tile fields first; the player record is the nested
            // array at index 1 of the same message.
            base.HandleServceData(arr);
            var otherArr = arr.Value[1] as ErlArray;
            // Fields are read strictly by position, starting at index 1 and skipping index 0. Each
            // read advances curIndex, so inserting, removing or reordering a read shifts every
            // field after it.
            int curIndex = 1;
            var data = new OtherPlayerInfoData();
            data.uid = otherArr.Value[curIndex++].GetValueString();
            data.Nickname = otherArr.Value[curIndex++].GetValueString();
            data.cityLv = StringUtils.Str2Int(otherArr.Value[curIndex++].GetValueString());
            data.armyGroupUid = otherArr.Value[curIndex++].GetValueString();
            data.armyGroupflag = new IconInfo(StringUtils.Str2Long(otherArr.Value[curIndex++].GetValueString()));
            // The shield entry is itself an array. Element 0 is a state flag and, when the flag is
            // 1, element 1 is an expiry time in the same seconds as TimeKit.GetSecondTime.
            var sheildupArr = otherArr.Value[curIndex++] as ErlArray; //免战
            // The default sprite follows the city level. A city skin checked further down may
            // replace it.
            spriteId = TileMapData.GetIdForCityLv(data.cityLv);

            var sheildupStart = StringUtils.Str2Int(sheildupArr.Value[0].GetValueString());
            // The uid string is parsed to a number and used as the key for this player's entry in
            // the protection message queue.
            var playerId = StringUtils.Str2Long(data.uid);
            if (sheildupStart == 1)
            {
                var expiretime = StringUtils.Str2Int(sheildupArr.Value[1].GetValueString());
                var currentTime = TimeKit.GetSecondTime();
                // Remaining shield time in seconds. For example, an expiry of 1000 read when the
                // clock shows 940 gives 60, and the queue item covers 940 to 1000. An expiry at or
                // before now adds nothing and also leaves any existing entry untouched.
                var remainTime = expiretime - currentTime;
                if (remainTime > 0)
                {
                    var shieldupData = new MSGQueueItemData(MSGQueueType.Protect, playerId, currentTime, remainTime);
                    // The item also carries this tile's packed position.
                    shieldupData.Arg = GetPosInt;
                    // An existing protection entry for this player is updated in place, and a new
                    // one is added only when the update reports that no entry exists. This keeps
                    // re-parsing the same tile from queuing duplicates.
                    if (!MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.Protect, playerId, shieldupData))
                    {
                        MSGQuequeManager.Inst.AddToMSGQueue(shieldupData);
                    }
                }
            }
            else if (sheildupStart == 0)
            {
                // A flag of 0 clears the player's protection entry. Any other flag value leaves
                // the queue as it was.
                MSGQuequeManager.Inst.RemoveFromMSGQueue(playerId, MSGQueueType.Protect);
            }

            // The alliance name comes after the shield array, so the shield array must keep its
            // position in the record.
            data.armyGroupName = otherArr.Value[curIndex++].GetValueString();
            data.mpaCitySkinId = StringUtils.Str2Long(otherArr.Value[curIndex++].GetValueString());
            // When the skin's config exists and its first unclock value is non-zero, the fixed
            // sprite 240 replaces the level-based sprite chosen above.
            if (data.MpaCitySkinConfig != null && data.MpaCitySkinConfig.unclock[0] != 0)
            {
                spriteId = 240;
            }
            data.armyGroupLogogramName = otherArr.Value[curIndex++].GetValueString();
            // Assigned only after every field has been read. If a read throws partway through, the
            // previous record stays in place.
            OtherplayerInfo = data;
        }

        public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
        {
            // A fresh list is built on each call. The _u and _v arguments are not read; the menu
            // depends only on the owner record and garrison state.
            List<PlayerMapFunc> funcs = new List<PlayerMapFunc>();
            // The player's own city gets a single entry and returns at once, so the friend and
            // enemy options never appear for it.
            if (OtherplayerInfo.IsMe)
            {
                funcs.Add(PlayerMapFunc.JingRuZhuCheng);
                return funcs;
            }
            if (OtherplayerInfo.IsFriend)
            {
                funcs.Add(PlayerMapFunc.ChaKan);
                // The garrison entry switches between recall and dispatch depending on whether one
                // of the player's formations is already defending this position. So a friendly
                // city never offers both at once.
                if (MapFuncMenuManage.Inst.IsAarrisonDispatched(GetPosInt.ToString(), FormationState.HelpDefense))
                {
                    funcs.Add(PlayerMapFunc.ZhuFangZhaoHui);
                }
                else
                {
                    funcs.Add(PlayerMapFunc.XieFang);
                }
                funcs.Add(PlayerMapFunc.YunBing);
            }
            else
            {
                funcs.Add(PlayerMapFunc.ChaKan);
                funcs.Add(PlayerMapFunc.ZhengCha);
                funcs.Add(PlayerMapFunc.ChuZheng);
            }
            return funcs;
        }
        public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, params object[] args)
        {
            // Only the packed position from GetPosInt is passed to the requests below; this
            // converted value feeds none of them.
            int toMapPos = MapUtils.UVToInt(u, v);
            switch (type)
            {
                case PlayerMapFunc.JingRuZhuCheng:
                    {
                        // The main page opens from the loading callback, so it appears only after
                        // the map loading step finishes.
                        Main.Inst.GetManager<StageManager>().currentStage.ShowMapLoading(new CallBack(
                         () =>
                         {
                             ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_MainPage.ToString());
                         }),
                         null,
                         ELoadType.Default);
                    }
                    break;
                case PlayerMapFunc.ChaKan:
                    CommonModel.Inst.SendFindUserDataAndShowView(StringUtils.Str2Long(OtherplayerInfo.uid), false);
                    break;
                case PlayerMapFunc.ZhuFangZhaoHui:
                    {
                        var armys = new List<MapArmyData>();
                        // Fetches the player's formations that are defending this position. An
                        // empty result logs a warning and leaves without opening the recall view.
                        armys = MapFuncMenuManage.Inst.GetMineArmyData(GetPosInt.ToString(), FormationState.HelpDefense);
                        if (armys.Count <= 0)
                        {
                            Log.Warning("没有找到驻防部队");
                            break;
                        }
                        List<int> sidList = new List<int>();
                        // The recall view takes formation sids rather than army objects, so each
                        // defending army's armySid is copied out in order.
                        for (int i = 0; i < armys.Count; i++)
                        {
                            sidList.Add(armys[i].armySid);
                        }

                        // The recall view gets the player's own city position and this tile's u
                        // and v, along with the MapModel recall handler that runs when the player
                        // confirms.
                        FormationRecallModel.Instance.ShowPosRecallView(sidList, MapModel.Instance.RecallFormation_HelpDefence, MapModel.Instance.myCityMapPos, new UnityEngine.Vector2(this.u, this.v),null);
                    }
                    break;
                case PlayerMapFunc.XieFang:
                    {
                        // The friend status is checked again here, because the action can be
                        // invoked with a type the menu would not have offered.
                        if (!OtherplayerInfo.IsFriend)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip8"));
                            break;
                        }
                        // Runs after the player picks a formation. The formation's state is
                        // checked first, and the dispatch request is sent only if that check
                        // passes. Closing the selection UI and marking the formation as marching
                        // wait for the server reply.
                        CallBack<int> callBack = (formationIndex) =>
                        {
                            FormationData fData = FormationManager.Instance.FormationDic[formationIndex];
                            MapFuncMenuManage.Inst.ForamtionStateCheck(fData, type,
                                () =>
                                {
                                    GameNetBase.getNet<MapNet>().AarrisonDispatch(GetPosInt.ToString(), formationIndex, (msg) =>
                                    {
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                        FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                                    });
                                });
                        };
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.GoToBattle, callBack, this, mapView);
                        break;
                    }
                case PlayerMapFunc.YunBing:
                    {
                        // These checks run in order and stop at the first failure. The first two
                        // leave via break and still return true, while the last three return
                        // false.
                        if (!WarHallModel.Inst.IsOpenAssembly)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip18"));
                            break;
                        }
                        if (!OtherplayerInfo.IsFriend)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip8"));
                            break;
                        }
                        if (!SociatySystemModel.Inst.HasSociaty())
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_City_Tip1"));
                            return false;
                        }
                        if (WarHallModel.Inst.TransportLeftNum <= 0)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip15"));
                            return false;
                        }
                        if (DrillGroundModel.Inst.Data.IdleSoldierCount <= 0)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip16"));
                            return false;
                        }
                        CallBack<int> callBack = (formationIndex) =>
                        {
                            FormationData fData = FormationManager.Instance.FormationDic[formationIndex];
                            MapFuncMenuManage.Inst.ForamtionStateCheck(fData, type,
                                () =>
                                {
                                    // The soldier count is read when the state check passes,
                                    // before the request is sent. The reply applies that same
                                    // number even if the selection changes while waiting.
                                    int selectNum = WarHallModel.Inst.SelectNum;
                                    GameNetBase.getNet<MapNet>().TransportSoldiers(GetPosInt.ToString(), formationIndex, 1, selectNum, (msg) =>
                                    {
                                        // Local counters are adjusted to match the accepted
                                        // transport. For example, 500 idle soldiers with selectNum
                                        // 200 leaves 300 idle, and both the total and current
                                        // transport counts rise by 200.
                                        DrillGroundModel.Inst.Data.IdleSoldierCount -= selectNum;
                                        WarHallModel.Inst.Data.TransportTotalNum += selectNum;
                                        WarHallModel.Inst.Data.CurTransportNum += selectNum;
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                        FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.TransPort);
                                        FormationManager.Instance.FormationDic[formationIndex].TransportSolderNum = selectNum;
                                        // A successful transport ends the player's own protection
                                        // state, which is why the player is asked to confirm below
                                        // before the formation window opens.
                                        if (PlayerModel.Inst.CheckIsProtectedState())
                                        {
                                            PlayerModel.Inst.QuiteProtectedState();
                                        }
                                    });
                                });

                        };

                        // When the player is protected, a confirmation must be accepted before the
                        // window opens. Otherwise the window opens straight away with the same
                        // callback and arguments.
                        if (PlayerModel.Inst.CheckIsProtectedState())
                        {
                            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Func_Tip17"), Lang.get("Common_Title"), "",
                            (args2) =>
                            {
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow,
                                OpenSelectFormationType.TransportSolder, callBack, this, mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
                            });
                        }
                        else
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow,
                            OpenSelectFormationType.TransportSolder, callBack, this, mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
                        }
                    }
                    break;
                case PlayerMapFunc.ZhengCha:
                    {
                        if (OtherplayerInfo.IsProtect)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip1"));
                            return false;
                        }
                        // The number of scouting slots depends on the eagle tower's level. Zero
                        // slots rejects the action at once.
                        int _count = EagleTowerModel.Inst.GetCurEagleLookCount(BuildingManager.Inst.GetBuildingLv(BuildingSID.EagleTower));
                        if (_count <= 0)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip11"));
                            return false;
                        }
                        else
                        {
                            int curCount = LookBridModel.Inst.GetCurrSpyQueueData().Count;
                            // Rejects the action when the spy queue is already full. For example,
                            // 2 active missions against 2 slots gives 2 >= 2.
                            if (curCount >= _count)
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip8"));
                                return false;
                            }
                        }

                        // The prompt text embeds this city's nickname in the red quality colour.
                        string promitStr = Lang.get("Map_Func_Tip2", ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, Name));

                        BuildingItemData buildignModel = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.EagleTower);
                        // The cost comes from the eagle tower config for the tower's current
                        // level. cost[0] is the resource type and cost[1] is the amount.
                        var config = ConfigManager.Instance.GetConfigFromDic<EagleTowerConfig>(buildignModel.LV);
                        ResType resType = (ResType)config.cost[0];
                        int cost = config.cost[1];

                        CallBack callBack = () =>
                        {
                            // Affordability is checked before the request is sent, but the
                            // resource is only deducted in the reply handler. A rejected request
                            // costs nothing.
                            if (!PlayerModel.Inst.CheckCoinEnough(resType, cost))
                            {
                                return;
                            }

                            string toPosUV = GetPosInt.ToString();
                            GameNetBase.getNet<MapNet>().SpyCity(OtherplayerInfo.uid, toPosUV, (msg) =>
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip4"));
                                PlayerModel.Inst.UseCoinResource(resType, cost);
                                MapEffectManage.Inst.ShowSpyEffect(u, v);
                            });
                        };

                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapLookBridInfoWindow, ELoadType.Default, this, callBack);
                        break;
                    }
                case PlayerMapFunc.ChuZheng:
                    {
                        // The map position is compared as well as the IsMe check in the menu, so
                        // marching on the player's own city is refused here even when reached
                        // directly.
                        if (GetPosInt == MapModel.Instance.MyCityPosInt)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip11"));
                            return false;
                        }
                        if (OtherplayerInfo.IsProtect)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip2"));
                            return false;
                        }
                        CallBack<int> callBack = (formationIndex) =>
                        {
                            FormationData fData = FormationManager.Instance.FormationDic[formationIndex];
                            MapFuncMenuManage.Inst.ForamtionStateCheck(fData, type,
                                () =>
                                {
                                    var _tileNeoData = MapModel.Instance.GetMapTileData(GetPosInt);
                                    if (_tileNeoData == null)
                                    {
                                        PopViewManager.Instance.ShowFloatView(Lang.get("SelectFormtion_Tip_1"));
                                        return;
                                    }
                                    // Protection is checked again inside the callback. The owner
                                    // record can be replaced while the formation window is open,
                                    // since OtherplayerInfo is read when the callback runs.
                                    if (OtherplayerInfo.IsProtect)
                                    {
                                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip2"));
                                        return;
                                    }

                                    // Builds a list of overflowing resources, in the order forage,
                                    // mineral, iron, wood. Each name after the first is preceded
                                    // by the lansign4 separator. For example, if forage and iron
                                    // overflow the text is forage, separator, iron; if none
                                    // overflow it stays empty and no warning appears.
                                    var overflowstring = "";
                                    if (WarehouseModel.Inst.IsNeedOverflowCheck(ResType.Res_Forage) && WarehouseModel.Inst.IsOverflow(ResType.Res_Forage))
                                    {
                                        overflowstring = Lang.get(ResType.Res_Forage.ToString());
                                    }
                                    if (WarehouseModel.Inst.IsNeedOverflowCheck(ResType.Res_Mineral) && WarehouseModel.Inst.IsOverflow(ResType.Res_Mineral))
                                    {
                                        if (!string.IsNullOrEmpty(overflowstring))
                                        {
                                            overflowstring = overflowstring + Lang.get("lansign4");
                                        }
                                        overflowstring = overflowstring + Lang.get(ResType.Res_Mineral.ToString());
                                    }
                                    if (WarehouseModel.Inst.IsNeedOverflowCheck(ResType.Res_Iron) && WarehouseModel.Inst.IsOverflow(ResType.Res_Iron))
                                    {
                                        if (!string.IsNullOrEmpty(overflowstring))
                                        {
                                            overflowstring = overflowstring + Lang.get("lansign4");
                                        }
                                        overflowstring = overflowstring + Lang.get(ResType.Res_Iron.ToString());
                                    }
                                    if (WarehouseModel.Inst.IsNeedOverflowCheck(ResType.Res_Wood) && WarehouseModel.Inst.IsOverflow(ResType.Res_Wood))
                                    {
                                        if (!string.IsNullOrEmpty(overflowstring))
                                        {
                                            overflowstring = overflowstring + Lang.get("lansign4");
                                        }
                                        overflowstring = overflowstring + Lang.get(ResType.Res_Wood.ToString());
                                    }

                                    if (!string.IsNullOrEmpty(overflowstring))
                                    {
                                        // The march goes ahead from the warning only through the
                                        // confirm callback. Both paths then pass through
                                        // CheckMineProtect with the player's own protection check
                                        // before sending.
                                        PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip24", overflowstring), "", "", Lang.get("Map_Army_Tip25"), Lang.get("Common_Cancel"),
                                        (infos) =>
                                        {
                                            MapFuncMenuManage.Inst.CheckMineProtect(PlayerModel.Inst.CheckIsProtectedState, () =>
                                            {
                                                OnChuZhengNet(formationIndex, GetPosInt.ToString());
                                                MapFuncMenuManage.Inst.HideFuncMenu(true);
                                            });
                                        }
                                        );
                                    }
                                    else
                                    {
                                        MapFuncMenuManage.Inst.CheckMineProtect(PlayerModel.Inst.CheckIsProtectedState, () =>
                                        {
                                            OnChuZhengNet(formationIndex, GetPosInt.ToString());
                                            MapFuncMenuManage.Inst.HideFuncMenu(true);
                                        });
                                    }
                                });
                        };

                        // Targets whose alliance uid belongs to an allied alliance get a
                        // confirmation first. An empty uid skips the alliance lookup entirely.
                        if (!string.IsNullOrEmpty(OtherplayerInfo.armyGroupUid) && SociatyAllyModel.Instance.IsMember(OtherplayerInfo.armyGroupUid))
                        {
                            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip26"), Lang.get("Common_Title"), "",
                            (args2) =>
                            {
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow,
                                OpenSelectFormationType.GoToBattle, callBack, this, mapView);
                            });
                        }
                        else
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow,
                            OpenSelectFormationType.GoToBattle, callBack, this, mapView);
                        }
                    }
                    break;
                case PlayerMapFunc.GengGaiWaiGuan:
                    ResSkinModel.Inst.OpenView(ResSkinType.MapCity);
                    break;
                default:
                    break;
            }
            // Every path that ends in break returns true, including unhandled types that reach
            // default, so true does not mean a request was sent.
            return true;
        }

        private void OnChuZhengNet(int formationIndex, string pos)
        {
            FormationData fData = FormationManager.Instance.FormationDic[formationIndex];
            // The formation is marked as marching, and the player's protection state is ended,
            // only when the server replies.
            GameNetBase.getNet<MapNet>().ArmyToPlayer(formationIndex, pos, (msg) =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                PlayerModel.Inst.QuiteProtectedState();
                FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
            });
        }

        public override bool IsMySociatyData
        {
            get
            {
                // A player without an alliance never matches, even when both uids are empty or
                // equal. Otherwise the owner's alliance uid is compared to the player's own by
                // string equality.
                if (!SociatySystemModel.Inst.HasSociaty())
                {
                    return false;
                }
                return OtherplayerInfo.armyGroupUid == SociatySystemModel.Inst.GetMySociatyUid();
            }
        }

    }
}
