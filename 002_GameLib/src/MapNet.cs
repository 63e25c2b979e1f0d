/*
 * Sends world-map requests to the game server, listens for map pushes, and turns the server's
 * nested ErlArray replies into client map, army, favorite and patrol-event data. Request methods
 * build an ErlKVMessage from a route and keyed values and send it through the inherited Access
 * call. The reply handler reads the "msg" value, updates shared singletons such as MapModel,
 * FormationManager and MSGQuequeManager, then calls the caller's callback. Listener methods
 * register handlers for named pushes on GlobalNet, which feed the static parsers HandleMapInfo,
 * HandleMapArmyInfo and HandleMapCityInfo. Every reply is read by fixed array position, so the
 * server's field order is part of the contract.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorCore.Config;
using HonorCore.Misc;
using UnityEngine;
using BattleSystem;

namespace GameLib
{
    /// <summary>
    /// Apart from the constant below, the class declares no fields. The static parsers are used
    /// without an instance, and the refresh timer reaches an instance through
    /// getNet&lt;MapNet&gt;().
    /// </summary>
    public class MapNet : GameNetBase
    {
        /// <summary>
        /// Page size for patrol history. MapExploreCheck asks for the range start to start +
        /// OnceNum, so a start of 1 requests 1 to 11.
        /// </summary>
        public const int OnceNum = 10;

        /// <summary>
        /// 获取进攻外城城池人数  
        /// </summary>
        /// <param name="_CallBack">回调函数</param>
        public void GetAllFightingCity(CallBack<ErlArray> _CallBack)
        {
            // Sends no arguments. The server picks the towns under attack and returns them as the
            // raw msg array.
            ErlKVMessage km = new ErlKVMessage("/game/point_port/get_fight_town");

            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                // Any non-success state returns here without calling _CallBack, so the caller gets
                // no notice of a failed request. The same pattern repeats in most request methods
                // below.
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                ErlKVMessage tempERL = obj as ErlKVMessage;
                // The as-cast yields null when msg is not an array, and that null is passed on
                // unchanged.
                ErlArray erarr = tempERL.GetValue("msg") as ErlArray;
                if (_CallBack != null)
                {
                    _CallBack(erarr);
                }

            }, NetDef.SendType.NORMAL);
        }

        public void GetMapInfoWithPiont(string point, long townSid, CallBack<object> callBack)
        {
            // Asks for the tiles around one map point; townSid goes along as town_flag.
            ErlKVMessage km = new ErlKVMessage("/game/point_port/point_around");
            km.AddValue("point", new ErlString(point));
            // The long townSid is cast to int without a range check, so a value beyond int range
            // wraps instead of failing.
            km.AddValue("town_flag", new ErlInt((int)townSid));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                // The whole reply message, not just msg, goes to the callback, so callers read msg
                // themselves.
                ErlKVMessage tempERL = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(tempERL);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void GetMapInfoWithLine(string point, string endPoint, long townSid, CallBack<object> callBack)
        {
            // Same request shape as GetMapInfoWithPiont, but for a move from point to endPoint,
            // sent as point and point_to.
            ErlKVMessage km = new ErlKVMessage("/game/point_port/point_move");
            km.AddValue("point", new ErlString(point));
            km.AddValue("point_to", new ErlString(endPoint));
            km.AddValue("town_flag", new ErlInt((int)townSid));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage tempERL = obj as ErlKVMessage;
                // As with the point query, the callback receives the full ErlKVMessage rather than
                // its msg value.
                if (callBack != null)
                {
                    callBack(tempERL);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void GetMapInfoExtra(int type, CallBack<object> callBack)
        {
            ErlKVMessage km = new ErlKVMessage("/game/point_port/get_map_radar");
            km.AddValue("type", new ErlInt(type));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage tempERL = obj as ErlKVMessage;
                // Unlike the two point queries, only the msg array goes to the callback. It is
                // cast with as, so it may be null.
                ErlArray msg = tempERL.GetValue("msg") as ErlArray;
                if (callBack !=  null)
                {
                    callBack(msg);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void LeavseMap(string point)
        {
            // Only the route is sent. The handler is empty, so the reply, success or not, changes
            // nothing on the client.
            ErlKVMessage km = new ErlKVMessage("/game/point_port/leave");
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
            }, NetDef.SendType.NORMAL);
        }

        public void MoveMapCity(string point, CityMoveType type, CallBack<object> callBack)
        {
            // With CityMoveType.None no request is made and the callback receives the point string
            // at once, while the server path delivers an int. Callers must accept both types.
            if (CityMoveType.None == type)
            {
                callBack(point);
                return;
            }
            ErlKVMessage km = new ErlKVMessage("/game/scene/move_castle");
            km.AddValue("point", new ErlString(point));
            // The enum is sent as its underlying int value.
            km.AddValue("type", new ErlInt((int)type));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage tempERL = obj as ErlKVMessage;
                // The reply's msg must be an ErlInt; its int Value is boxed into the object
                // callback argument.
                ErlInt erarr = tempERL.GetValue("msg") as ErlInt;
                int dayiPoint = erarr.Value;
                if (callBack != null)
                {
                    callBack(dayiPoint);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void GetMapResInfo(string point, CallBack<object> callBack)
        {
            // Builds a new MapTileResourceData for display rather than updating the tile cached in
            // MapModel.
            ErlKVMessage km = new ErlKVMessage("/game/point_port/get_resource_collect");
            km.AddValue("point", new ErlString(point));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage tempERL = obj as ErlKVMessage;
                // Reply layout by position: 0 owner nickname, 1 group uid, 2 group name, 3 bear, 5
                // collect count, and 4, 6 and 7 three collect additions.
                ErlArray erarr = tempERL.GetValue("msg") as ErlArray;

                MapTileResourceData tileResData = new MapTileResourceData();

                tileResData.OwnerInfo = new OtherPlayerInfoData();
                tileResData.OwnerInfo.Nickname = erarr.Value[0].GetValueString();
                tileResData.OwnerInfo.armyGroupUid = erarr.Value[1].GetValueString();
                tileResData.OwnerInfo.armyGroupName = erarr.Value[2].GetValueString();

                tileResData.armyData = new MapArmyData();
                // Each numeric field arrives as text and goes through StringUtils.Str2Int.
                tileResData.armyData.bear = StringUtils.Str2Int(erarr.Value[3].GetValueString());
                tileResData.armyData.collectAdditionList = new List<float>();
                tileResData.armyData.collectCount = StringUtils.Str2Int(erarr.Value[5].GetValueString());
                // Additions arrive in ten-thousandths and become fractions, so 2500 becomes 0.25f.
                // The float divisor avoids integer division, and the list order is positions 4, 6,
                // then 7.
                tileResData.armyData.collectAdditionList.Add(StringUtils.Str2Int(erarr.Value[4].GetValueString()) / (10000f));
                tileResData.armyData.collectAdditionList.Add(StringUtils.Str2Int(erarr.Value[6].GetValueString()) / (10000f));
                tileResData.armyData.collectAdditionList.Add(StringUtils.Str2Int(erarr.Value[7].GetValueString()) / (10000f));
                if (callBack != null)
                {
                    callBack(tileResData);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void GetMapResSimpleInfo(string points,CallBack<List<MapTileData>> callBack, int type = 0)
        {
            // Returns without sending when points is null or empty and a callback is supplied.
            // That callback is not invoked, so the caller gets no reply for an empty query.
            if (string.IsNullOrEmpty(points) && callBack != null)
            {
                return;
            }
            ErlKVMessage km = new ErlKVMessage("/game/point_port/get_resource_info");
            // points carries every wanted position in one string, and the reply holds one entry
            // per tile.
            km.AddValue("points", new ErlString(points));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage tempERL0 = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlArray erarr = tempERL0.GetValue("msg") as ErlArray;

                List<MapTileData> backList = new List<MapTileData>();


                // This first instance is replaced on the first loop pass by the tile cached in
                // MapModel. Owner fields are therefore written into the model's shared tiles, and
                // the returned list holds those same objects.
                MapTileResourceData tileResData = new MapTileResourceData();

                for (int i = 0; i < erarr.Value.Length; i++)
                {
                    ErlArray inarray = erarr.Value[i] as ErlArray;

                    // Entry layout: 0 tile position as an int, 1 owner nickname, 2 group name,
                    // optional 3 group uid.
                    tileResData = MapModel.Instance.GetMapTileData(StringUtils.Str2Int(inarray.Value[0].GetValueString()), true) as MapTileResourceData;
                    if (tileResData == null)
                    {
                        // A position whose cached tile is missing or not a MapTileResourceData
                        // throws. This stops the batch before the callback runs, after earlier
                        // tiles in the batch have already been changed.
                        throw new System.Exception("资源点坐标错误!!!!");
                    }
                    if (tileResData.OwnerInfo == null)
                    {
                        // Tiles that never had an owner get an OwnerInfo created on demand.
                        tileResData.OwnerInfo = new OtherPlayerInfoData();
                    }
                    tileResData.OwnerInfo.Nickname = inarray.Value[1].GetValueString();
                    tileResData.OwnerInfo.armyGroupName = inarray.Value[2].GetValueString();
                    // Without a fourth value the tile keeps whatever armyGroupUid it held before.
                    if (inarray.Value.Length > 3)
                    {
                        tileResData.OwnerInfo.armyGroupUid = inarray.Value[3].GetValueString();
                    }

                    backList.Add(tileResData);
                }
                if (callBack != null)
                {
                    callBack(backList);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 主动监听地图状态改变
        /// </summary>
        public void MapChangeListen()
        {
            // Each call adds a handler for the mapinfo_change push. Every tile in the push is
            // parsed by HandleMapInfo, which also stores the tiles in MapModel.
            GlobalNet.addEvent("mapinfo_change", delegate(ErlKVMessage msg)
            {
                ErlArray erarr = msg.GetValue("msg") as ErlArray;
                if (erarr == null)
                {
                    return;
                }

                ErlArray mapMsg = erarr;
                // An empty update returns before parsing, so no UpdateMapPoint event fires for it.
                if (mapMsg.Value.Length == 0)
                {
                    return;
                }
                List<MapTileData> tempData = HandleMapInfo(mapMsg);
                // Scans the parsed tiles for a DarkSoulArmyBoss whose SociatyUID equals
                // SociatySystemModel.GetMySociatyUid(). Each match dispatches the activity state
                // AttackingBoss.
                for (int i = 0; i < tempData.Count; i++)
                {
                    if (tempData[i] is MapTileMonsterBossData)
                    {
                        MapTileMonsterBossData tileMonsterBossData = tempData[i] as MapTileMonsterBossData;
                        if (tileMonsterBossData.MonsterType == MapMonsterType.DarkSoulArmyBoss && tileMonsterBossData.SociatyUID == SociatySystemModel.Inst.GetMySociatyUid())
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eName.DarkSoulAttack_StateChange, ActivityState.AttackingBoss);
                        }
                    }
                }
                // A single UI event carries the whole parsed list, with true as its extra
                // argument, and fires after the boss scan.
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.UpdateMapPoint, tempData, true);
            }, false);
        }

        public void GetCityWaringPlayerInfo(string str, string o_uids, CallBack callBack = null)
        {
            // str goes out as point_uids and o_uids as given, both as strings.
            ErlKVMessage km = new ErlKVMessage("/game/fight/assault_info");
            km.AddValue("point_uids", new ErlString(str));
            km.AddValue("o_uids", new ErlString(o_uids));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                ErlArray array = erKM.GetValue("msg") as ErlArray;
                // CityEarlyWarningModel is fed only a non-null, non-empty array, but the callback
                // below still runs after any successful reply.
                if (array != null && array.Value.Length != 0)
                {
                    CityEarlyWarningModel.Inst.HandlerServer(array);
                }
                if (callBack != null)
                {
                    callBack();
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 获取收藏数据
        /// </summary>
        public void GetFavoriteInfo(CallBack callBack = null)
        {
            ErlKVMessage km = new ErlKVMessage("/game/point_port/get_collect_point");
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                // Replaces the favorite list wholesale with the parsed reply. HandleFavoriteInfo
                // returns the entries in reverse server order.
                FavoriteWindowModel.Inst.FavoriteDataList = HandleFavoriteInfo(erKM.GetValue("msg") as ErlArray);
                if (callBack != null)
                {
                    callBack();
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 设置收藏数据
        /// </summary>
        public void SetFavoriteInfo(int type,string name, string point,int maptype,int InfoLv,long info, CallBack<object> callBack)
        {
            ErlKVMessage km = new ErlKVMessage("/game/point_port/set_collect_point");
            // type, extra_type and type_lv go as ints; name and point go as strings.
            km.AddValue("type", new ErlInt(type)); 
            km.AddValue("name", new ErlString(name));
            km.AddValue("point", new ErlString(point));
            km.AddValue("extra_type", new ErlInt(maptype)); ;
            km.AddValue("type_lv", new ErlInt(InfoLv)); ;
            // info is a long, so it is sent as its decimal text rather than through ErlInt, whose
            // Value is an int.
            km.AddValue("info", new ErlString(info.ToString()));

            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;

                // The success toast is shown before the callback, which receives the raw msg
                // value.
                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Favorites_Susscess"), 0.5f);
                if (callBack != null)
                {
                    callBack(erKM.GetValue("msg"));
                }

            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 收藏物重命名
        /// </summary>
        public void ReSetFavoriteName(string point,string name, CallBack<object> callBack)
        {
            ErlKVMessage km = new ErlKVMessage("/game/point_port/change_collect_name");
            km.AddValue("name", new ErlString(name));
            km.AddValue("point", new ErlString(point));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;

                // Shows the rename toast, then passes the raw msg value on.
                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Favorites_ReNameSusscess"), 0.5f);
                if (callBack != null)
                {
                    callBack(erKM.GetValue("msg"));
                }
            }, NetDef.SendType.NORMAL);
        }


        /// <summary>
        /// 删除收藏数据
        /// </summary>
        public void DelFavoriteInfo(string uid,CallBack<object> callBack)
        {
            ErlKVMessage km = new ErlKVMessage("/game/point_port/delete_collect_point");
            // The uid argument is sent under the key point.
            km.AddValue("point", new ErlString(uid));

            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (callBack != null)
                {
                    // Here the callback receives the full reply message, whereas SetFavoriteInfo
                    // passes only msg.
                    callBack(erKM);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 出兵目标资源
        /// </summary>
        public void ArmyToMonsterRes(int armyId, string  point, CallBack<object> callBack)
        {
            ErlKVMessage km = new ErlKVMessage("/game/fight/marching");
            // gid is the formation id. have_build is 1 when MapBuildingModel.IsInSocMustereArea
            // returns true for this army, and 0 otherwise.
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("point_uid", new ErlString((point)));
            var isInHall = MapBuildingModel.Instance.IsInSocMustereArea(armyId);
            km.AddValue("have_build", new ErlInt(isInHall ? 1 : 0));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                // The reply is cast before the state check because the failure path reads its msg
                // text.
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    ErlType erarr = erKM.GetValue("msg");
                    // A failure whose msg text is garray_error resyncs this formation from the
                    // server. Any other failure returns silently and skips the callback.
                    if (erarr.GetValueString().Equals("garray_error"))
                    {
                        FormationManager.Instance.UpdateFormationDataForServer(armyId);
                    }
                    return;
                }
                if (callBack != null)
                {
                    // Success carries no data, so the callback receives null.
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 出兵目标玩家 
        /// </summary>
        public void ArmyToPlayer(int armyId, string rolePos, CallBack<object> callBack)
        {
            // Same request and failure handling as ArmyToMonsterRes, but on the marching_role
            // route with the target's position as point_uid.
            ErlKVMessage km = new ErlKVMessage("/game/fight/marching_role");
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("point_uid", new ErlString((rolePos)));
            var isInHall = MapBuildingModel.Instance.IsInSocMustereArea(armyId);
            km.AddValue("have_build", new ErlInt(isInHall ? 1 : 0));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    ErlType erarr = erKM.GetValue("msg");
                    if (erarr.GetValueString().Equals("garray_error"))
                    {
                        FormationManager.Instance.UpdateFormationDataForServer(armyId);
                    }
                    return;
                }
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }
        
        /// <summary>
        /// 出兵占领或捣毁射要建筑
        /// </summary>
        public void ArmyToMapBuilding(int armyId, string psid, bool isAtk, CallBack<object> callBack)
        {
            // Uses the same marching route as ArmyToMonsterRes and adds the flag value, so one
            // route serves both building actions.
            ErlKVMessage km = new ErlKVMessage("/game/fight/marching");
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("point_uid", new ErlString(psid));
            km.AddValue("flag", new ErlInt(isAtk ? 1 : 0));//1代表捣毁
            var isInHall = MapBuildingModel.Instance.IsInSocMustereArea(armyId);
            km.AddValue("have_build", new ErlInt(isInHall ? 1 : 0));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    ErlType erarr = erKM.GetValue("msg");
                    if (erarr.GetValueString().Equals("garray_error"))
                    {
                        FormationManager.Instance.UpdateFormationDataForServer(armyId);
                    }
                    return;
                }
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 出兵召回
        /// </summary>
        public void ArmyRecall(int armyId, string targetPos, int RecallTime, bool isUseRmb, CallBack<object> callBack)
        {
            // recall_time goes as given. type is 1 when isUseRmb is true, else 0.
            ErlKVMessage km = new ErlKVMessage("/game/fight/recall");
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("point_uid", new ErlString((targetPos)));
            km.AddValue("recall_time", new ErlInt((RecallTime)));
            km.AddValue("type", new ErlInt(!isUseRmb ? 0 : 1));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 获取地图点上人物信
        /// </summary>
        public void GetRoleInfoToPoint(string point, CallBack<object> callBack)
        {
            // The callback gets the msg array as sent, with no parsing here.
            ErlKVMessage km = new ErlKVMessage("/game/point_port/get_point_role_info");
            km.AddValue("point", new ErlString(point));

            Access(km,delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                ErlArray erarr = erKM.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(erarr);
                }
            }, NetDef.SendType.NORMAL);
        }

        #region 驻兵
        /// <summary>
        /// 出兵驻兵
        /// </summary>
        public void AarrisonDispatch(string rolePos, int armyId, CallBack<object> callBack)
        {
            // This route names the position puid rather than point_uid. have_build is computed as
            // for the marching requests.
            ErlKVMessage km = new ErlKVMessage("/game/garrison_port/dispatch");
            km.AddValue("puid", new ErlString((rolePos)));
            km.AddValue("gid", new ErlInt(armyId));
            var isInHall = MapBuildingModel.Instance.IsInSocMustereArea(armyId);
            km.AddValue("have_build", new ErlInt(isInHall ? 1 : 0));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    ErlType erarr = erKM.GetValue("msg");
                    if (erarr.GetValueString().Equals("garray_error"))
                    {
                        FormationManager.Instance.UpdateFormationDataForServer(armyId);
                    }
                    return;
                }
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        ///调兵
        /// </summary>
        public void TransportSoldiers(string rolePos, int armyId, int type, int num, CallBack<object> callBack)
        {
            // Unlike the other dispatches, no have_build flag is sent. num and type go as given,
            // with the same garray_error resync on failure.
            ErlKVMessage km = new ErlKVMessage("/game/building_port/war_hill_transport");
            km.AddValue("point", new ErlString((rolePos)));
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("num", new ErlInt(num));
            km.AddValue("type", new ErlInt(type));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    ErlType erarr = erKM.GetValue("msg");
                    if (erarr.GetValueString().Equals("garray_error"))
                    {
                        FormationManager.Instance.UpdateFormationDataForServer(armyId);
                    }
                    return;
                }
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }
        #endregion 驻兵
        #region 采集
        /// <summary>
        /// 出兵召回
        /// </summary>
        public void CollectRecall(int armyId, string point, CallBack<object> callBack)
        {
            // Only the formation and the collect point are sent; success gives the callback null.
            ErlKVMessage km = new ErlKVMessage("/game/fight/collect_recall");
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("point_uid", new ErlString((point)));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 出兵召回
        /// </summary>
        public void AarrisonRecall(int armyId, CallBack<object> callBack)
        {
            // Only the formation id is sent, under gid.
            ErlKVMessage km = new ErlKVMessage("/game/garrison_port/recall_dispatch");
            km.AddValue("gid", new ErlInt(armyId));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }
        #endregion 采集

        /// <summary>
        /// 加速
        /// </summary>
        public void ArmySpeedUp(int armyId, string targetPos, int sid, bool isUseRmb, bool isTeam, CallBack<object> callBack)
        {
            // speed_up_type is 2 when isTeam is true and 1 otherwise. type is 1 when isUseRmb is
            // true, else 0. sid goes as given.
            ErlKVMessage km = new ErlKVMessage("/game/fight/speed_up");
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("point_uid", new ErlString((targetPos)));
            km.AddValue("sid", new ErlInt(sid));
            km.AddValue("type", new ErlInt(!isUseRmb ? 0 : 1));
            km.AddValue("speed_up_type", new ErlInt(isTeam ? 2 : 1));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 主动请求进入FightOver
        /// </summary>
        public void ArmyArrive(string uid, bool isMy, CallBack<object> callBack)
        {
            // When isCounectEd is false the method returns at once, sending nothing and not
            // calling the callback.
            if (!isCounectEd)
            {
                return;
            }
            ErlKVMessage km = new ErlKVMessage("/game/fight/arrive");
            km.AddValue("point_uid", new ErlString((uid)));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(null);
                }
            }, (isMy ? NetDef.SendType.NORMAL : NetDef.SendType.NORMAL));
        }

        /// <summary>
        /// 侦查
        /// </summary>
        public void SpyCity(string uid, string point, CallBack<object> callBack)
        {
            // uid and point go as uid and point_uid; success gives the callback null.
            ErlKVMessage km = new ErlKVMessage("/game/report/spy_report");
            km.AddValue("uid", new ErlString((uid)));
            km.AddValue("point_uid", new ErlString(point));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 召回出兵
        /// </summary>
        public void ArmyCityGoBack(string point, CallBack<object> callBack)
        {
            // Only the point goes out, under point_uid.
            ErlKVMessage km = new ErlKVMessage("/game/fight/goback");
            km.AddValue("point_uid", new ErlString((point)));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 监听地图军队状态改变
        /// </summary>
        public void AddMapArmyStateListen()
        {
            // Registers the map_state push handler. Each entry is parsed by HandleMapArmyInfo,
            // which also shifts return-trip times and may schedule a local push.
            GlobalNet.addEvent("map_state", delegate(ErlKVMessage msg)
            {
                ErlArray erarr = msg.GetValue("msg") as ErlArray;
                List<MSGQueueItemData> msgList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.OtherArmyState);
                // More than 200 queued OtherArmyState items switches to a throttled path. With 201
                // items, another player's army that does not end at this player and is not
                // Sociaty_ChongChe is not stored in MapModel. Its march line is redrawn only when
                // UpdateMSGQueueData returns true.
                var needBoom = msgList.Count > 200; //队列飙满
                for (int i = 0; i < erarr.Value.Length; i++)
                {
                    MapArmyData tempData = HandleMapArmyInfo(erarr.Value[i] as ErlArray);
                    if (!tempData.IsMineArmy && !tempData.IsArmyEndForMe && needBoom && tempData.armyType != ArmyType.Sociaty_ChongChe)
                    {
                        if (MSGQuequeManager.Inst.UpdateMSGQueueData(tempData.QueueType, tempData, tempData.GetMSGQueueItemData()))
                        {
                            LineManager.Inst.UpMapMarchData(tempData);
                        }
                    }
                    else
                    {
                        // MapModel stores and redraws own armies, armies ending at this player and
                        // Sociaty_ChongChe armies, plus every army while the queue holds 200 or
                        // fewer items.
                        MapModel.Instance.UpdataMapArmyData(tempData);
                        LineManager.Inst.UpMapMarchData(tempData);
                    }
                
                }
                // A single UpdateArmyLine event follows the whole batch.
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateArmyLine);
            }, false);
        }

        public void AddOtherMapArmyStateListen()
        {
            // The assault_info push holds two arrays: position 0 is a list of army entries, and
            // position 1 is the data handed to CityEarlyWarningModel.HandlerOtherServer.
            GlobalNet.addEvent("assault_info", delegate(ErlKVMessage msg)
            {
                ErlArray erarr = msg.GetValue("msg") as ErlArray;
                ErlArray arr = erarr.Value[0] as ErlArray;
                List<MapArmyData> tempData = HandleMapArmyListInfo(arr);
                MapModel.Instance.UpdataOtherMapArmyDataList(tempData);
                ErlArray info = erarr.Value[1] as ErlArray;
                CityEarlyWarningModel.Inst.HandlerOtherServer(info);
            }, false);
        }

        /// <summary>
        /// 地图军队战报
        /// </summary>
        public void MapArmyFightResultListen(CallBack<object> callBack = null)
        {
            // Registers the map_result push handler. The fight result is applied to the models
            // before the optional callback sees the raw array.
            GlobalNet.addEvent("map_result", delegate(ErlKVMessage msg)
            {
                // The direct cast passes null through to the check below, but throws for a msg of
                // another Erl type.
                ErlArray erarr = (ErlArray)msg.GetValue("msg");

                if (erarr == null)
                {
                    return;
                }
                HandleFightResult(erarr);
                if (callBack != null)
                {
                    callBack(erarr);
                }
            }, false);
        }

        /// <summary>
        /// Applies one map fight result. Layout by position: 0 kill count, 1 tile position, 2 info
        /// type, 3 state type, 4 result flag, 5 formation sid, 6 formation info array, 7 join state
        /// or target uid, then branch-specific extras.
        /// </summary>
        private void HandleFightResult(ErlArray message)
        {
            int i = 0;
            int killCount          = StringUtils.Str2Int(message.Value[i++].GetValueString());
            int pos                = StringUtils.Str2Int(message.Value[i++].GetValueString());
            MapInfoType info       = (MapInfoType)StringUtils.Str2Int(message.Value[i++].GetValueString());
            MapInfoType state      = (MapInfoType)StringUtils.Str2Int(message.Value[i++].GetValueString());

            // iswin is the negation of the flag, so a true value at position 4 gives iswin false.
            bool iswin             = !StringUtils.Str2Bool(message.Value[i++].GetValueString());

            int formationSid       = StringUtils.Str2Int(message.Value[i++].GetValueString());
            ErlArray formationInfo = message.Value[i++] as ErlArray;

            // i stays at 7 here. The touid read and the role_show branch below read position 7
            // again, and the monster branch reads exp from 7 and a monster id from 8.
            var joinFight          = (MapJionFightState)StringUtils.Str2Int(message.Value[i].GetValueString());

            // isAttackPlayer is true only when both type fields are role_show and the join state
            // is Def.
            bool isAttackPlayer    = (state == MapInfoType.role_show && joinFight == MapJionFightState.Def && info == MapInfoType.role_show);
            // A nonzero sid selects one of the player's formations in FormationDic, which takes
            // the formation info.
            if (formationSid != 0)
            {
                FormationManager.Instance.FormationDic[formationSid].HandlerFormationQuequeInfo
                    (formationInfo, isAttackPlayer);
            }
            else
            {
                // With sid 0, position 7 is read as a uid. When it is not the player's own uid,
                // friend formations with that RoleUid are flagged needRefresh.
                string touid = message.Value[i].GetValueString();
                if (touid != PlayerModel.Inst.Uid)
                {
                    var dic = FormationManager.Instance.FriendFormationDic;
                    for (int k = 0; k < dic.Count; k++)
                    {
                        if (dic[k].RoleUid == touid)
                        {
                            dic[k].needRefresh = true;
                        }
                    }
                }
            }
            // joinFight is reset here, so only the role_show branch, which re-reads it, can change
            // it.
            joinFight = MapJionFightState.Atk;
            switch (state)
            {
                case MapInfoType.role_show:
                    if (info == MapInfoType.role_show)
                    {
                        joinFight = (MapJionFightState)StringUtils.Str2Int(message.Value[i++].GetValueString());
                        // For a defence whose formation info has more than two entries, positions
                        // 1 and 2 are two soldier counts. For example, f_num 30 and s_num 20 lower
                        // cardUseCount by 50 and add 20 wounded.
                        if (joinFight == MapJionFightState.Def && info == MapInfoType.role_show && formationSid != 0 && formationInfo != null &&
                            formationInfo.Value.Length > 2)
                        {
                            var f_num = StringUtils.Str2Int(formationInfo.Value[1].GetValueString());
                            var s_num = StringUtils.Str2Int(formationInfo.Value[2].GetValueString());
                            DrillGroundModel.Inst.Data.cardUseCount -= (f_num + s_num);
                            InvalidesModel.Inst.Data.AddWoundeCount(s_num);
                        }
                        // The Other join state shows no toast. Atk and Def show a text keyed
                        // Common_Atk or Common_Def, followed by a win or lose text.
                        if (joinFight != MapJionFightState.Other)
                        {
                            string tips = "";
                            if (joinFight == MapJionFightState.Atk)
                            {
                                tips = iswin ? Lang.get("Common_Win2") : Lang.get("Common_Lose2");
                            }
                            else
                            {
                                // For a defender the win text is chosen with iswin negated,
                                // mirroring the attacker case.
                                tips = !iswin ? Lang.get("Common_Win2") : Lang.get("Common_Lose2");
                            }
                            PopViewManager.Instance.ShowFloatView(Lang.get("Common_" + joinFight.ToString()) + tips,
                                0.5f);
                        }
                    }
                    break;
                case MapInfoType.monster:

                    // Monster fights read an exp value and add it to the formation's roles whether
                    // the fight was won or lost.
                    int expnum = StringUtils.Str2Int(message.Value[i++].GetValueString());
                    FormationManager.Instance.AddRolesExpInFormation(formationSid, expnum);

                    // Only a won fight against a monster-type target carries a monster config id.
                    // A DarkSoulArmyBoss kill raises KilledDarkSoulArmy, and each such kill
                    // records the monster's type and level.
                    if (MapInfoType.monster == info && iswin)
                    {
                        int moaterid = StringUtils.Str2Int(message.Value[i++].GetValueString());
                        MapMonsterConfig config =
                            ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(moaterid, null);
                        if (config.type == (int)MapMonsterType.DarkSoulArmyBoss)
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eName.KilledDarkSoulArmy);
                        }
                        MapModel.Instance.AddKilledMonsterLvToList((MapMonsterType)config.type, config.Lv);
                    }
                    break;
            }

            // Every result, whatever its type, records the kill count at the tile, announces
            // MapFightResult with the tile and info type, and asks UserInfoNet to refresh
            // resources.
            MapModel.Instance.AddFightingPoint(pos, killCount);
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.MapFightResult, pos, info);
            getNet<UserInfoNet>().GetUserResInfoWithGM();
        }

        /// <summary>
        ///地图军队返回
        /// </summary>
        public void MapArmyGoBackListen(CallBack<object> callBack = null)
        {
            // Registers the map_goback push. Layout: 0 awards, 1 an array whose first value is the
            // formation id, 2 old wounded count, 3 new wounded count.
            GlobalNet.addEvent("map_goback", delegate(ErlKVMessage msg)
            {
                ErlArray erarr = (ErlArray)msg.GetValue("msg");
                if (erarr == null)
                {
                    return;
                }
                ErlArray awardArray = erarr.Value[0] as ErlArray;

                // Awards are applied through ParseAward with a second argument of 2, as the other
                // reward pushes here do.
                PlayerModel.Inst.ParseAward(awardArray, 2);
                ErlArray rcvMsg = erarr.Value[1] as ErlArray;
                int groundID = StringUtils.Str2Int(rcvMsg.Value[0].GetValueString());
                // The formation's per-role wounded counts are cleared before the totals below move
                // into the wounded model.
                FormationManager.Instance.FormationDic[groundID].ClearRoleWoundedSoldierNum();
                int oldWoundeCount = StringUtils.Str2Int(erarr.Value[2].GetValueString());
                int newWoundeCount = StringUtils.Str2Int(erarr.Value[3].GetValueString());
                // Both counts leave cardUseCount, but only the old one is added as wounded. For
                // example, old 5 and new 3 lower cardUseCount by 8 and add 5 wounded.
                DrillGroundModel.Inst.Data.cardUseCount -= (newWoundeCount + oldWoundeCount);

                // The formation is set Idle before it leaves the Formation queue and before
                // OneKeyAllocate runs on it.
                FormationManager.Instance.FormationDic[groundID].UpdateState(FormationState.Idle);
                InvalidesModel.Inst.Data.AddWoundeCount(oldWoundeCount);
                if (callBack != null)
                {
                    callBack(erarr);
                }
                MSGQuequeManager.Inst.RemoveFromMSGQueue(groundID, MSGQueueType.Formation);
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
                // OneKeyAllocate gets a completion callback that announces OnFormationUpdate for
                // this formation, with true as its last argument.
                FormationManager.Instance.OneKeyAllocate(groundID, delegate()
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, groundID);
                }, true);
                // Resources are refreshed last, after the caller's callback and the queue removal.
                getNet<UserInfoNet>().GetUserResInfoWithGM();
            }, false);
        }

        /// <summary>
        /// 首次打怪s
        /// </summary>
        public void AttackDummyMonstor(CallBack<bool> _callBack = null)
        {
            // Fights the monster at the position held in MapModel.DummyMonsterInt, sent as its
            // decimal text.
            ErlKVMessage km = new ErlKVMessage("/game/point_port/first_fight_monster");
            km.AddValue("point", new ErlString((MapModel.Instance.DummyMonsterInt.ToString())));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    // Unlike most requests here, failure still reports to the caller, with false.
                    if (_callBack != null)
                    {
                        _callBack(false);
                    }
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                ErlArray erarr = erKM.GetValue("msg") as ErlArray;
                // Layout: 0 awards, 1 formation update array, 2 formation exp, 3 killed monster
                // config id.
                ErlArray awardArray = erarr.Value[0] as ErlArray; //奖励
                PlayerModel.Inst.ParseAward(awardArray, 2);

                ErlArray rcvMsg = erarr.Value[1] as ErlArray;
                // The result applies to formation 1. In the inner array, position 0 updates the
                // formation, 1 is the new wounded count and 2 is the old one, the reverse of the
                // goback push order.
                FormationManager.Instance.FormationDic[1].HandlerFormationSimple(rcvMsg.Value[0] as ErlArray);
                int newWoundeCount = StringUtils.Str2Int(rcvMsg.Value[1].GetValueString());
                int oldWoundeCount = StringUtils.Str2Int(rcvMsg.Value[2].GetValueString());
                // Both counts leave cardUseCount, and only the old count becomes wounded. For
                // example, new 4 and old 6 lower cardUseCount by 10 and add 6 wounded.
                DrillGroundModel.Inst.Data.cardUseCount -= (oldWoundeCount + newWoundeCount);
                InvalidesModel.Inst.Data.AddWoundeCount(oldWoundeCount);//加伤员

                int addFormationExp = StringUtils.Str2Int(erarr.Value[2].GetValueString());
                FormationManager.Instance.AddRolesExpInFormation(1, addFormationExp);

                int killID = StringUtils.Str2Int(erarr.Value[3].GetValueString());
                // The killed monster's config must exist, since its type and level are read
                // directly.
                MapMonsterConfig config = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(killID, null);
                MapModel.Instance.AddKilledMonsterLvToList((MapMonsterType)config.type, config.Lv);
                getNet<UserInfoNet>().GetUserResInfoWithGM();
                if (_callBack != null)
                {
                    // true reaches the caller only after every model update above.
                    _callBack(true);
                }
            }, NetDef.SendType.NORMAL);
        }
        #region 城池
        /// <summary>
        /// 获取地图城池信息
        /// </summary>
        public void GetMapCityInfo(long citysid, string pos, CallBack<object> callBack)
        {
            // The long town sid is sent as decimal text and pos goes as point_uid. The raw msg
            // array goes to the callback.
            ErlKVMessage km = new ErlKVMessage("/game/point_port/get_town_info");
            km.AddValue("town_sid", new ErlString(citysid.ToString()));
            km.AddValue("point_uid", new ErlString(pos));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                ErlArray erarr = erKM.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(erarr);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 出兵攻打城池
        /// </summary>
        public void ArmyToMapCity(int armyId, string pos, PlayerMapFunc funcType, CallBack<object> callBack)
        {
            // Marches against a town. funcType values GongJiExternalChengChi and ZhuFangChengChi
            // send type 1, and every other value sends 2.
            ErlKVMessage km = new ErlKVMessage("/game/fight/marching_town");
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("point_uid", new ErlString((pos)));
            var isInHall = MapBuildingModel.Instance.IsInSocMustereArea(armyId);
            km.AddValue("have_build", new ErlInt(isInHall ? 1 : 0));
            //1:攻城 2:破坏
            km.AddValue("type", new ErlInt(funcType == PlayerMapFunc.GongJiExternalChengChi || funcType == PlayerMapFunc.ZhuFangChengChi ? 1 : 2));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    ErlType erarr = erKM.GetValue("msg");
                    if (erarr.GetValueString().Equals("garray_error"))
                    {
                        FormationManager.Instance.UpdateFormationDataForServer(armyId);
                    }
                    return;
                }
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 门口出兵攻打城墙 战斗结束
        /// </summary>
        public void ArmyInToFightOut(int armyId ,string pos,CallBack _call)
        {
            // Same shape as the other marches but without have_build, and the caller gets a plain
            // CallBack with no argument.
            ErlKVMessage km = new ErlKVMessage("/game/fight/town_fight");
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("point_uid", new ErlString((pos)));
            Access(km, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    ErlType erarr = erKM.GetValue("msg");
                    if (erarr.GetValueString().Equals("garray_error"))
                    {
                        FormationManager.Instance.UpdateFormationDataForServer(armyId);
                    }
                    return;
                }
                if (_call != null)
                {
                    _call();
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 刷新副本入口城池
        /// </summary>
        public void MapCityFightingOver(long citysid,int type,CallBack<object> callBack)
        {
            // Only town_sid is sent. UpdateMapCityRefreshArmyQue calls this when its timer fires
            // and re-arms the timer from the success callback, so a failed reply ends that chain.
            ErlKVMessage km = new ErlKVMessage("/game/fight/town_refresh_over");
            km.AddValue("town_sid", new ErlString(citysid.ToString()));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 召回攻打城池
        /// </summary>
        public void MapCityArmyRecall(int armyId, string pos, CallBack<object> callBack)
        {
            // Sends the formation id and position; success gives the callback null.
            ErlKVMessage km = new ErlKVMessage("/game/fight/town_recall");
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("point_uid", new ErlString((pos)));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Registers the plunder push. Layout: 0 lost items, 1 flourish data, 2 extra awards.
        /// </summary>
        public void MapCityBePlunderListener()
        {
            //碰见掠夺
            GlobalNet.addEvent("plunder", delegate(ErlKVMessage msg)
            {
                ErlArray tempERL = msg.GetValue("msg") as ErlArray;
                ErlArray earArray = tempERL.Value[0] as ErlArray;
                // The lost items are parsed with a second argument of 1 and then removed through
                // RemoveItemByAwardList.
                List<AwardData> listData = PlayerModel.Inst.ParseAward(earArray, 1);
                PlayerModel.Inst.RemoveItemByAwardList(listData);
                // While the USESHEILDTOKEN guide flag is false, each plunder adds a 300-second
                // timer that calls UseSheildTokenTimer.
                if (!SpecialWindowModel.Inst.mGuideDataDics[GuideDataType.USESHEILDTOKEN])
                {
                    TimerManager.AddTimer(300f, SpecialWindowModel.Inst.UseSheildTokenTimer);
                }

                //测重创值     
                ErlArray ezArray = tempERL.Value[1] as ErlArray;
                // Position 0 of the flourish array is not read; 1 is a tile position and 2 is the
                // flourish value.
                int tilePos = StringUtils.Str2Int(ezArray.Value[1].GetValueString());
                int flourish = StringUtils.Str2Int(ezArray.Value[2].GetValueString());
                PlayerModel.Inst.InitFlourish(tilePos, flourish);
                // The defence wall timer restarts only when flourish is below the maximum from
                // GetCoinMaxCount(ResType.Res_Flourish).
                if (PlayerModel.Inst.FlourishPiont< PlayerModel.Inst.GetCoinMaxCount(ResType.Res_Flourish))
                {
                    PlayerModel.Inst.ReStartDefenceWallEffectTimer();
                }
                ErlArray exArray = tempERL.Value[2] as ErlArray;
                // The extra awards go through ParseAward with 2.
                PlayerModel.Inst.ParseAward(exArray, 2);
            }, false);
        }

        public void MapCityGetAwardListener()
        {
            //领取惩罚奖励
            GlobalNet.addEvent("award", delegate(ErlKVMessage msg)
            {
                // The award push's whole msg array is one award list, parsed with 2.
                ErlArray tempERL = msg.GetValue("msg") as ErlArray;
                PlayerModel.Inst.ParseAward(tempERL, 2);
            }, false);
        }
        #endregion 城池

        /// <summary>
        /// 获取可打怪物点
        /// </summary>
        /// <param name="taskSid"></param>
        /// <param name="monsterSid"></param>
        public void GetMonsterPointForTask(long taskSid, string monsterSid, CallBack<int,int> callBack )
        {
            // monsterSid and the task sid go as text, under msid and asid.
            ErlKVMessage km = new ErlKVMessage("/game/point_port/refresh_point_around_monster");
            km.AddValue("msid", new ErlString(monsterSid));
            km.AddValue("asid",new ErlString(taskSid.ToString()));

            Access(km, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                ErlKVMessage erKM = obj as ErlKVMessage;
                ErlType erarr = erKM.GetValue("msg");
                // msg is text that is first tested as an integer. Below zero means no point was
                // found: the player sees a tip with the monster's level and name from
                // MapMonsterConfig, and the callback is skipped.
                if (StringUtils.Str2Int(erarr.GetValueString()) < 0)//刷点失败！
                {
                    MapMonsterConfig config = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(StringUtils.Str2Long(monsterSid));
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapTownTaskWindow_Tip1", config.Lv, config.name), 0.5f);
                    return;
                }

                // Otherwise the same text is parsed by MapUtils.StrToUV, and the coordinates are
                // truncated to ints for the callback.
                Vector2 uv = MapUtils.StrToUV(erarr.GetValueString());
                if (callBack != null)
                {
                    callBack((int)uv.x, (int)uv.y);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 监听城池位置改变
        /// </summary>
        public void MineCityPointChangeListen()
        {
            // Registers the random_move_castle push. Position 0 is the new city position; position
            // 1 is an array of four strings that are stored as they are.
            GlobalNet.addEvent("random_move_castle", delegate(ErlKVMessage msg)
            {
                ErlArray erarr = (ErlArray)msg.GetValue("msg");
                if (erarr == null)
                {
                    return;
                }
                string pos = erarr.Value[0].GetValueString();

                ErlArray exArray = erarr.Value[1] as ErlArray;
                string general = exArray.Value[0].GetValueString();
                string action = exArray.Value[1].GetValueString();
                string startTime = exArray.Value[2].GetValueString();
                string endTime = exArray.Value[3].GetValueString();

                Vector2 uv = MapUtils.StrToUV(pos);
                // The city's map position changes before SetCityExlieInfo saves the four strings
                // and CityExlie fires, so listeners see the new position.
                MapModel.Instance.ChangeMyCityMapPos((int)uv.x, (int)uv.y);
                PlayerPrefsManager.Instance.SetCityExlieInfo(pos, general, action, startTime, endTime);
                Main.Inst.GlobalEvent.DispatchEvent(eName.CityExlie);
            }, false);
        }

        /// <summary>
        /// 获取仇恨信息
        /// </summary>
        /// <param name="_uid"></param>
        public void MapRevenge(string _uid, CallBack<object> callBack)
        {
            // uid goes as uid. The first value of the reply is parsed into map coordinates, and
            // the Vector2 is boxed for the callback.
            ErlKVMessage km = new ErlKVMessage("/game/report/revenge");
            km.AddValue("uid", new ErlString(_uid));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                ErlArray msg = erKM.GetValue("msg") as ErlArray;
                var pos = MapUtils.StrToUV(msg.Value[0].GetValueString());
                if (callBack != null)
                {
                    callBack(pos);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 获取城池繁荣度数据
        /// </summary>
        /// <param name="uid"></param>
        public void GetCityFlourish(string uid, CallBack<object> callBack)
        {
            // Sends the role uid as role_uid and passes the raw msg array to the callback.
            ErlKVMessage km = new ErlKVMessage("/game/point_port/flourish_info");
            km.AddValue("role_uid", new ErlString((uid)));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                ErlArray msg = erKM.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(msg);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 添加城池的驻兵改变监听
        /// </summary>
        /// <param name="callback"></param>
        public void AddMapCityPointArmyNumChangeListen(CallBack<ErlType> callback)
        {
            // Each call adds a handler that forwards any non-null msg of the town_occ_change_num
            // push to the given callback. RemoveMapCityPointArmyNumChangeListen removes it by
            // name.
            GlobalNet.addEvent("town_occ_change_num", delegate (ErlKVMessage msg)
            {
                ErlType erarr = msg.GetValue("msg");
                if (erarr == null)
                {
                    return;
                }
                if (callback != null)
                {
                    callback(erarr);
                }
            }, false);
        }

        /// <summary>
        /// 移除城池的驻兵改变监听
        /// </summary>
        public void RemoveMapCityPointArmyNumChangeListen()
        {
            GlobalNet.removeEvent("town_occ_change_num");
        }
        #region HandleServerData 服务器数据处理-解析数据

        /// <summary>
        /// 解析后端处理过来的数据
        /// </summary>
        /// <param name="_msg"></param>
        /// <returns></returns>
        public static List<MapTileData> HandleMapInfo(ErlArray _msg, bool needUpdateMapInfo = true)
        {
            // Turns a map update into tile objects. Each entry holds 0 the tile position as an int
            // and 1 an extra array whose first value is the tile type; the full entry then goes to
            // the tile's HandleServceData.
            List<MapTileData> _returnDataList = new List<MapTileData>();
            for (int i = 0; i < _msg.Value.Length; i++)
            {
                ErlArray mdata = _msg.Value[i] as ErlArray;

                ErlArray mexdata = mdata.Value[1] as ErlArray;

                MapInfoType maptype = (MapInfoType)StringUtils.Str2Int(mexdata.Value[0].GetValueString());//读取请求类型
                int posInt = StringUtils.Str2Int(mdata.Value[0].GetValueString());//读取地图位置
                // The dark-soul check runs before the tile is parsed and uses only the position
                // and type.
                JudgeDarkSoul(posInt, maptype);
                MapTileData tileData = null;

                // Town tiles come from MapTownModel and TownBuilding tiles from MapModel's cache,
                // so those are updated in place. Other types start from null and get a fresh
                // object.
                if (maptype == MapInfoType.mapcity)
                {
                    //城市
                    tileData = MapTownModel.Instance.GeTileTownData(posInt);
                }
                else
                {
                    //readfrom 地图的data
                    if (maptype == MapInfoType.TownBuilding)
                    {
                        tileData = MapModel.Instance.GetMapTileData(posInt, true);
                    }
                }



                if (tileData == null)
                {
                    // This also covers a town or building lookup that found nothing. CreateData
                    // picks the subclass from the type, and HandleServceData then fills it from
                    // the whole entry.
                    tileData = MapTileData.CreateData(maptype);
                }

                //依据请求类型解析
                tileData.HandleServceData(mdata);

                _returnDataList.Add(tileData);
                // With the default true, each tile is written back into MapModel; false leaves the
                // model untouched and only returns the list.
                if (needUpdateMapInfo)
                    MapModel.Instance.UpdateTileDataMap(tileData);

            }
            return _returnDataList;
        }

        /// <summary>
        /// Without the guild's dark-soul activity (a player with no guild) there is no boss to watch.
        /// </summary>
        private static void JudgeDarkSoul(int pos, MapInfoType type)
        {
            // Looks up the activity by the script name active_darkSoulAttack; the check applies
            // only while it is in AttackingBoss state.
            ActivitySociatyData_DarkSoul data = ActivityModel.Inst.GetActivityByScriptName("active_darkSoulAttack") as ActivitySociatyData_DarkSoul;
            if (data != null && data.State == ActivityState.AttackingBoss)
            {
                // An update at the boss tile whose type is neither monsterBoss nor TeamBoss means
                // that tile no longer reports a boss type, and KilledDarkSoulArmy is raised.
                if (pos == data.MapTileBossData.GetPosInt)
                {
                    if (type != MapInfoType.monsterBoss && type != MapInfoType.TeamBoss)
                    {
                        Main.Inst.GlobalEvent.DispatchEvent(eName.KilledDarkSoulArmy);//打伤boss后地图信息状态有改变消除射要(不计算集结军队)
                    }
                }
            }
        }

        /// <summary>重置城池防御刷新的队列 每次重置清空之前的 共用一个tileSid</summary>
        /// <param name="tile"></param>
        /// <param name="townConfig"></param>
        private static void UpdateMapCityRefreshArmyQue(MapTileTownData tile, MapAreaTownConfig townConfig)
        {
            // A refreshDefArmyTime of 0 turns off the refresh queue for this town.
            var needtime = townConfig.refreshDefArmyTime;//如果不刷防御总兵力
            if (needtime == 0) return;
            MSGQueueItemData queueData = new MSGQueueItemData();
            queueData.QueueType = MSGQueueType.MapCityRefreshArmy;
            queueData.SID = tile.GetPosInt;
            queueData.StartTime = TimeKit.GetSecondTime();
            var aftStartTime = queueData.StartTime - tile.stateTimeStart;//防御开始时间到当前时间的间隔
            // Example with integer seconds: stateTimeStart 1000, now 2500 and needtime 600 give
            // aftStartTime 1500, refreshTimes 2 and NeedTime 3*600 - 1500 = 300. The timer fires
            // at 2800, the third refresh mark.
            var refreshTimes = aftStartTime / needtime;//计数已经刷新次数
            queueData.NeedTime = ((refreshTimes + 1) * needtime) - aftStartTime;//先获取下一次刷新的时间
            // Arg keeps the number of refreshes already done.
            queueData.Arg = refreshTimes;
            // When the timer fires, it tells the server the refresh is over and, on success, calls
            // this method again to queue the next mark.
            queueData.TimeOverDo = delegate
            {
                getNet<MapNet>().MapCityFightingOver(townConfig.id, 0, delegate(object arg)
                {
                    UpdateMapCityRefreshArmyQue(tile, townConfig);
                });
            };
            // A mark at or after stateTimeEnd is not queued, which ends the cycle for that defence
            // period.
            if (queueData.StartTime + queueData.NeedTime < tile.stateTimeEnd)//当刷新点小于防守结束点 才插入队列
            {
                // The update is tried first, keyed by queue type and tile position; an entry is
                // added only when that update returns false.
                if (!MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.MapCityRefreshArmy, queueData.SID, queueData))
                {
                    MSGQuequeManager.Inst.AddToMSGQueue(queueData);
                }
            }
        }

        /// <summary>
        /// 解析收藏信息
        /// </summary>
        /// <param name="_msg"></param>
        /// <returns></returns>
        public static List<FavoriteMapPosData> HandleFavoriteInfo(ErlArray _msg)
        {
            List<FavoriteMapPosData> _returnDataList = new List<FavoriteMapPosData>();
            // Walks the entries backwards, so the returned list is in reverse server order.
            for (int i = _msg.Value.Length - 1; i >= 0; i--)
            {
                ErlArray mdata = _msg.Value[i] as ErlArray;

                // Entry layout: 0 type, 1 name, 2 position text, then optional 3 position type, 4
                // position level and 5 info.
                int typeint = StringUtils.Str2Int(mdata.Value[0].GetValueString());//读取类型
                
                FavoriteMapPosData favoriteData = new FavoriteMapPosData();

                favoriteData.fType = (FavoriteType)typeint;//读取类型
                favoriteData.name = mdata.Value[1].GetValueString();

                string pos = mdata.Value[2].GetValueString();//读取地图位置
                // StrToUV returns floats; u and v are truncated to ints.
                Vector2 uvpos = MapUtils.StrToUV(pos);
                favoriteData.u = (int)uvpos.x;
                favoriteData.v = (int)uvpos.y;
                // Shorter entries leave the missing fields at whatever FavoriteMapPosData starts
                // with.
                if (mdata.Value.Length > 3)
                {
                    favoriteData.posType = StringUtils.Str2Int(mdata.Value[3].GetValueString());
                }
                if (mdata.Value.Length > 4)
                {
                    favoriteData.posLv = StringUtils.Str2Int(mdata.Value[4].GetValueString());
                }
                if (mdata.Value.Length > 5)
                {
                    favoriteData.info = StringUtils.Str2Int(mdata.Value[5].GetValueString());
                }


                _returnDataList.Add(favoriteData);
            }
            return _returnDataList;
        }



        /// <summary>
        /// 解析后端处理过来的军队列表数据
        /// </summary>
        /// <param name="_msg"></param>
        /// <returns></returns>
        public static List<MapArmyData> HandleMapArmyListInfo(ErlArray _msg)
        {
            var _back = new List<MapArmyData>();

            if (_msg.Value.Length == 0)
            {
                return _back;
            }
            for (int i = 0; i < _msg.Value.Length; i++)
            {
                ErlArray mdata = _msg.Value[i] as ErlArray;
                // Each entry goes through HandleMapArmyInfo, so parsing a list also applies its
                // time shifts and local-push scheduling.
                var tempData = HandleMapArmyInfo(mdata);
                _back.Add(tempData);
            }
            return _back;
        }

        /// <summary>
        /// 解析后端处理过来的军队数据
        /// </summary>
        /// <param name="_msg"></param>
        /// <returns></returns>
        public static MapArmyData HandleMapArmyInfo(ErlArray _msg)
        {
            // Reads sixteen positions in fixed order: army sid, server state, start position, end
            // position, a two-value target array of type and info, base speed, start time, end
            // time, user uid, speed item count, bear, start position type, icon id, original end
            // position, team uid and fighting count.
            MapArmyData _data = new MapArmyData();
            var _step = 0;
            _data.armySid = StringUtils.Str2Int(_msg.Value[_step++].GetValueString());
            
            _data.ServerState = (FormationServerState) StringUtils.Str2Int(_msg.Value[_step++].GetValueString());
            
            _data.startPos = MapUtils.StrToUV(_msg.Value[_step++].GetValueString());
            
            _data.endPos = MapUtils.StrToUV(_msg.Value[_step++].GetValueString());
            
            ErlArray tileInfo = _msg.Value[_step++] as ErlArray;
            _data.endPosype = (MapInfoType) StringUtils.Str2Int(tileInfo.Value[0].GetValueString());
            _data.endPosInfo = StringUtils.Str2Long(tileInfo.Value[1].GetValueString());
            _data.BaseSpeed = StringUtils.Str2Int(_msg.Value[_step++].GetValueString());

            _data.startTime = StringUtils.Str2Int(_msg.Value[_step++].GetValueString());

            _data.endTime = StringUtils.Str2Int(_msg.Value[_step++].GetValueString());

            _data.userUid = _msg.Value[_step++].GetValueString();

            _data.UseSpeedItemCount = StringUtils.Str2Int(_msg.Value[_step++].GetValueString());

            _data.bear = StringUtils.Str2Int(_msg.Value[_step++].GetValueString());

            _data.startPosType = (MapInfoType) StringUtils.Str2Int(_msg.Value[_step++].GetValueString());

            _data.userIconid = StringUtils.Str2Int(_msg.Value[_step++].GetValueString());

            _data.originalEndPos = MapUtils.StrToUV(_msg.Value[_step++].GetValueString());

            _data.TeamUID = _msg.Value[_step++].GetValueString();

            _data.FightingNum = StringUtils.Str2Int(_msg.Value[_step++].GetValueString());

            int moveUseTime = 0;
            // State is read from the data object after ServerState is set. For return trips, start
            // and end are swapped so the line runs from the target back. Both times are then
            // delayed by the fight delay that MapModel gives for the new start point and start
            // time.
            if (FormationState.March_GoBack == _data.State || FormationState.LookBrid_GoBack == _data.State)
            {
                var temp = _data.startPos;
                _data.startPos = _data.endPos;
                _data.endPos = temp;
                moveUseTime = MapModel.Instance.GetPointFightingDelayTime(_data.startPosInt, _data.startTime);
                _data.startTime += moveUseTime;
                _data.endTime += moveUseTime;
            }
            if (_data.userUid != PlayerModel.Inst.Uid && !_data.IsArmyEndForMe)
            {

                // Armies of other players that do not end at this player get extra end time.
                // UnityEngine.Random.Range with int arguments excludes the maximum, so Range(1,2)
                // is 1, and moveUseTime is added again. A return trip with a 3-second delay
                // therefore ends 3 + 1 + 3 = 7 seconds later than sent.
                _data.endTime += UnityEngine.Random.Range(1,2) + moveUseTime;
            }

            // Every parsed army passes through LocalPushGorArmy, which ignores armies of other
            // players.
            LocalPushGorArmy(_data);

            return _data;
        }

        /// <summary>
        /// 殿堂集结军队返回本地推送
        /// </summary>
        public static void LocalPushGorArmy(MapArmyData _data)
        {
            // Only the player's own armies schedule a push.
            if (_data.userUid != PlayerModel.Inst.Uid)
            {
                return;
            }
            var endTime = 0;
            // Outbound armies aimed at a monster, a monsterBoss or a non-friend role get endTime +
            // BaseNeedTime + 2; returning ones get endTime + 2. Other states and target types
            // leave endTime at 0.
            switch (_data.State)
            {
                case FormationState.March:
                case FormationState.LookBrid:
                case FormationState.TransPort:
                    switch (_data.endPosype)
                    {
                        case MapInfoType.role_show:
                        if (!_data.IsArmyGoForFriend)
                        {
                            // For example, endTime 5000 and BaseNeedTime 120 give a push time of
                            // 5122.
                            endTime = _data.endTime + _data.BaseNeedTime + 2;  
                        }
                            break;
                        case MapInfoType.monster:
                        case MapInfoType.monsterBoss:
                            endTime = _data.endTime + _data.BaseNeedTime + 2;
                            break;
                    }
                    break;
                case FormationState.March_GoBack:
                case FormationState.LookBrid_GoBack:
                    switch (_data.endPosype)
                    {
                        case MapInfoType.role_show:
                        if (!_data.IsArmyGoForFriend)
                        {
                            endTime = _data.endTime + 2;                            
                        }
                            break;
                        case MapInfoType.monster:
                        case MapInfoType.monsterBoss:
                            endTime = _data.endTime + 2;
                            break;
                    }
                    break;
            }
            // A zero result schedules nothing. The push id is the army sid added to a fixed base,
            // so each army has its own id and repeated pushes for one army share it.
            if (endTime != 0)
            {
                LocalPushModel.Inst.SendLocalPush(PushType.PUSH_REMOTE_TROOPS_COMEBACK,
                    Lang.get("SDKPUSHTip_4"), endTime, 335544320 + _data.armySid);
            }

        }
        #region 城池相关

        /// <summary>
        /// 解析后端处理过来的城池数据
        /// </summary>
        /// <param name="_msg"></param>
        /// <returns></returns>
        public static MapTileTownData HandleMapCityInfo(MapAreaTownConfig config, ErlArray _msg)
        {
            // Fills the cached town tile at config.TownPosInt, which is expected to be a
            // MapTileTownData. Layout: 0 main sid, 1 a two-value array, 2 external sid, 3 a
            // two-value array, 4 barracks count, 5 NPC count, 6 NPC maximum, 7 defender list, 8
            // wall HP array.
            MapTileTownData mapCityData = MapModel.Instance.GetMapTileData(config.TownPosInt, true) as MapTileTownData;

            //大殿城的玩家
            int i = 0;
            // Both sids are read as longs and handed on as decimal text, together with the first
            // two values of the array that follows each.
            long mainCityWorldSid = StringUtils.Str2Long(_msg.Value[i++].GetValueString());
            ErlArray mainCityUserObj = _msg.Value[i++] as ErlArray;
            mapCityData.UpdateCityPointData(mainCityWorldSid.ToString(), mainCityUserObj.Value[0].GetValueString(), mainCityUserObj.Value[1].GetValueString());

            //守护城池的玩家信息
            long exCityWorldSid = StringUtils.Str2Long(_msg.Value[i++].GetValueString());
            ErlArray exCityUserObj = _msg.Value[i++] as ErlArray;
            mapCityData.UpdateCityExternalPointData(exCityWorldSid.ToString(), exCityUserObj.Value[0].GetValueString(), exCityUserObj.Value[1].GetValueString());

            //地图的驻兵小人或者是营房的驻兵小人

            mapCityData.BarracksNum = StringUtils.Str2Int(_msg.Value[i++].GetValueString()); //兵营的数量

            //裹兵NPC的个数
            if (mapCityData.interiorDefenceData.fightArmyInfo == null)
            {
                mapCityData.interiorDefenceData.fightArmyInfo = new List<MapArmyData>();
            }
            List<MapArmyData> tempDataList = new List<MapArmyData>();
            // npcArmyNum sets how many NPC entries are built; 3 gives three entries with the same
            // name and fight value.
            int npcArmyNum = StringUtils.Str2Int(_msg.Value[i++].GetValueString());
     
            var maxnpcArmyNum = StringUtils.Str2Int(_msg.Value[i++].GetValueString());
          
            mapCityData.externalDefenceData.NpcDefencerMaxNum = maxnpcArmyNum;
            var cityLv = MapTownModel.Instance.GetTownLv(config.id);
            // The NPC fight value depends only on the town's show type and its level from
            // MapTownModel, so all NPC entries share it.
            var npcfightValue = MapTownModel.Instance.GetNpcFightValueByTownLvAndType(config.mapShowType, cityLv);
            for (int j = 0; j < npcArmyNum; j++)
            {
                MapArmyData data = new MapArmyData();
                // Each NPC is named by the town name followed by the MapNet_1 text.
                data.userName = string.Format("{0}{1}", config.name, Lang.get("MapNet_1"));
                data.fightValue = npcfightValue.ToString();
                tempDataList.Add(data); //1NPC军队
            }
            //小人的数据

            if (mapCityData.externalDefenceData.userArmyInfo == null)
            {
                mapCityData.externalDefenceData.userArmyInfo = new List<MapArmyData>();
            }
            // Both defender lists are cleared before refilling, so each reply replaces them rather
            // than adding to them.
            mapCityData.externalDefenceData.userArmyInfo.Clear();
            if (mapCityData.interiorDefenceData.userArmyInfo == null)
            {
                mapCityData.interiorDefenceData.userArmyInfo = new List<MapArmyData>();
            }
            mapCityData.interiorDefenceData.userArmyInfo.Clear();
            //驻兵小人的数量
            ErlArray salierNumDengArr = _msg.Value[i++] as ErlArray;
            // Defender entries: 0 user uid, 1 server state, 2 name, 3 icon id, 4 army sid, 5 fight
            // value text, 6 start time, 7 end time.
            for (int n = 0; n < salierNumDengArr.Value.Length; n++)
            {
                ErlArray salierNumArr = salierNumDengArr.Value[n] as ErlArray;
                MapArmyData data = new MapArmyData();
                data.userUid = salierNumArr.Value[0].GetValueString();
                data.ServerState = (FormationServerState)StringUtils.Str2Int(salierNumArr.Value[1].GetValueString());
                data.userName = salierNumArr.Value[2].GetValueString();
                data.userIconid = StringUtils.Str2Int(salierNumArr.Value[3].GetValueString());
                data.armySid = StringUtils.Str2Int(salierNumArr.Value[4].GetValueString());
                data.fightValue = salierNumArr.Value[5].GetValueString();
                data.startTime = StringUtils.Str2Int(salierNumArr.Value[6].GetValueString());
                data.endTime = StringUtils.Str2Int(salierNumArr.Value[7].GetValueString());
                if (data.ServerState == FormationServerState.Mapcity_Defense)
                {
                    data.endTime = -1;
                }
                // Each defender's target is this town: endPosInfo is the town id, and both end
                // positions are the city tile position.
                data.endPosInfo = config.id;
                data.endPos = mapCityData.GetCityPos();
                data.originalEndPos = mapCityData.GetCityPos();
                // Every defender is stored in MapModel. Only Mapcity_Defense entries join the
                // external list and only Map_Patrol1 entries the interior list; other states
                // appear in neither.
                MapModel.Instance.UpdataMapArmyData(data);
                //数据封装
                if (data.ServerState == FormationServerState.Mapcity_Defense)
                {
                    mapCityData.externalDefenceData.userArmyInfo.Add(data);
                }
                else if (data.ServerState == FormationServerState.Map_Patrol1)
                {
                    mapCityData.interiorDefenceData.userArmyInfo.Add(data);
                }
            }
            // The interior fightArmyInfo list is created above, but the outer list is the one
            // assigned or cleared. The outer list is created here when it was never set.
            if (tempDataList.Count > 0)
            {
                mapCityData.externalDefenceData.fightArmyInfo = tempDataList; //NPC小人
            }
            else if (mapCityData.externalDefenceData.fightArmyInfo == null)
            {
                mapCityData.externalDefenceData.fightArmyInfo = new List<MapArmyData>();
            }
            else
            {
                mapCityData.externalDefenceData.fightArmyInfo.Clear();
            }
            //城池的血量

            ErlArray tileHpDengInfo = _msg.Value[i++] as ErlArray;
            // Wall HP array: 0 external max, 1 external current, 2 interior max, 3 interior
            // current.
            mapCityData.externalDefenceData.MaxWallHp = StringUtils.Str2Int(tileHpDengInfo.Value[0].GetValueString());
            mapCityData.externalDefenceData.NowWallHp = StringUtils.Str2Int(tileHpDengInfo.Value[1].GetValueString());
            mapCityData.interiorDefenceData.MaxWallHp = StringUtils.Str2Int(tileHpDengInfo.Value[2].GetValueString());
            mapCityData.interiorDefenceData.NowWallHp = StringUtils.Str2Int(tileHpDengInfo.Value[3].GetValueString());
            return mapCityData;

        }
        #endregion 
        #endregion

        #region 寻访游历
        /// <summary>
        /// 出兵游历
        /// </summary>
        /// <param name="armyId"></param>
        /// <param name="townSid"></param>
        /// <param name="callBack"></param>
        public void ArmyToMapExplore(int armyId, long townSid, CallBack<object> callBack)
        {
            // Sends the town sid as text. Otherwise the request matches the other marches,
            // including have_build and the garray_error resync.
            ErlKVMessage km = new ErlKVMessage("/game/look_march");
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("town_sid", new ErlString(townSid.ToString()));
            var isInHall = MapBuildingModel.Instance.IsInSocMustereArea(armyId);
            km.AddValue("have_build", new ErlInt(isInHall ? 1 : 0));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    ErlType erarr = erKM.GetValue("msg");
                    if (erarr.GetValueString().Equals("garray_error"))
                    {
                        FormationManager.Instance.UpdateFormationDataForServer(armyId);
                    }
                    return;
                }
                if (callBack != null)
                {
                    callBack(null);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 探索触发-重一个新的森林触发游历
        /// </summary>
        /// <param name="armyId"></param>
        /// <param name="townSid"></param>
        /// <param name="callBack"></param>
        public void MapExploreEventHappen(long townSid, int armyId,CallBack<object> callBack)
        {
            ErlKVMessage km = new ErlKVMessage("/game/look_event");
            km.AddValue("gid", new ErlInt(armyId));
            km.AddValue("town_sid", new ErlString(townSid.ToString()));
            // flag is 1 when MapCityDefenceInfoModel.NeedDetailedInfo returns true for this town,
            // army and player, else 0.
            var needInfo = MapCityDefenceInfoModel.Inst.NeedDetailedInfo(townSid, armyId, PlayerModel.Inst.Uid);
            km.AddValue("flag", new ErlInt(needInfo?1:0));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage erKM = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlArray erarr = erKM.GetValue("msg") as ErlArray;
                // Layout: 0 next event time, 1 costs, 2 formation exp, 3 new wounded, 4 soldier
                // and weapon data, 5 event list, optional 6 unlock id.
                int nextTime = StringUtils.Str2Int(erarr.Value[0].GetValueString());
                // A positive next time is an absolute second count. For example, now 1000 and
                // nextTime 1180 queue a timer that fires after 180 seconds.
                if (nextTime>0)
                {
                    MSGQueueItemData patrolRefreshEvent = new MSGQueueItemData();
                    patrolRefreshEvent.SID = armyId;
                    patrolRefreshEvent.QueueType = MSGQueueType.CityPatrolEventRefresh;
                    patrolRefreshEvent.StartTime = TimeKit.GetSecondTime();
                    patrolRefreshEvent.NeedTime = nextTime - patrolRefreshEvent.StartTime;
                    // When the timer fires, the next event is requested only if the formation is
                    // still in Patrol state. This method thus chains itself while the patrol
                    // lasts, reusing townSid, armyId and callBack.
                    patrolRefreshEvent.TimeOverDo = delegate
                    {
                        FormationData formationdata = FormationManager.Instance.FormationDic[armyId];
                        if (formationdata.CurrentState == FormationState.Patrol)
                        {
                            MapExploreEventHappen(townSid, armyId, callBack);
                        }
                    };
                    MSGQuequeManager.Inst.AddToMSGQueue(patrolRefreshEvent);
                }
                
                // Costs are parsed with 1, turned into items and removed from the bag.
                List<AwardData> listData = PlayerModel.Inst.ParseAward(erarr.Value[1] as ErlArray, 1);

                List<ItemData> itemList = GetAwardManager.Instance.AwardListToItemList(listData);
                BagManager.Inst.RemoveItemData(itemList, true);//从背包里扣掉消耗的道具等

                int addFormationExp = StringUtils.Str2Int(erarr.Value[2].GetValueString());
                FormationManager.Instance.AddRolesExpInFormation(armyId, addFormationExp);

                int newWoundeCount = StringUtils.Str2Int((erarr.Value[3].GetValueString()));
                // Only the new wounded count is subtracted from cardUseCount here; nothing is
                // added to the wounded model.
                DrillGroundModel.Inst.Data.cardUseCount -= (newWoundeCount);

                //更新兵加武器
                ErlArray rcvMsg = erarr.Value[4] as ErlArray;
                FormationManager.Instance.FormationDic[armyId].HandlerFormationSoldierAndWeapon(rcvMsg);

                //发游历事件到前端
                ErlArray rcvMsg1 = erarr.Value[5] as ErlArray;
                // Each event is parsed and announced on its own through NewMapExproleEnentHappen.
                for (int i = 0; i < rcvMsg1.Value.Length; i++)
                {
                    MapPatrolEventData eventData = ParseMapXunFangEventData(rcvMsg1.Value[i] as ErlArray);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.NewMapExproleEnentHappen, eventData);
                }
                if (callBack != null)
                {
                    // The unlock id defaults to 0 when the reply has no seventh value, and it is
                    // read only when a callback exists.
                    int unLockID = 0;
                    if (erarr.Value.Length > 6)
                    {
                        unLockID = StringUtils.Str2Int(erarr.Value[6].GetValueString());
                    }
                    callBack(unLockID);
                }
                
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 每次获取OnceNum个
        /// </summary>
        /// <param name="townSid">城池的sid</param>
        /// <param name="startindex"></param>
        /// <param name="callBack"></param>
        public void MapExploreCheck(long townSid, int armySid,string roleUid, int startindex,
            CallBack<List<MapPatrolEventData>,List<MapArmyData>, List<AwardData>,List<AwardData>> callBack)
        {
            // Fetches one page of patrol history for a town, a formation and a role.
            ErlKVMessage km = new ErlKVMessage("/game/look_info");
            km.AddValue("town_sid", new ErlString(townSid.ToString()));
            km.AddValue("gid", new ErlInt(armySid));
            km.AddValue("role_uid", new ErlString(roleUid.ToString()));
            km.AddValue("start", new ErlInt(startindex));
            km.AddValue("end", new ErlInt(startindex + OnceNum));
            // flag is 1 only for a start of 1 or below and 0 afterwards, so start 11 sends 0.
            km.AddValue("flag", new ErlInt(startindex>1?0:1));
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                ErlArray erarr = erKM.GetValue("msg") as ErlArray;

                // Layout: 0 events, 1 nearby players, 2 awards, 3 costs. Both award lists are
                // parsed with 1.
                ErlArray eventInfo = erarr.Value[0] as ErlArray;
                List<MapPatrolEventData> eventDataList = ParseMapXunFangEventDataList(eventInfo);

                List<MapArmyData> playernearState = new List<MapArmyData>();
                ErlArray playerInfoDengArr = erarr.Value[1] as ErlArray;
                playernearState = ParseMapXunFangPlayerInfoDataList(playerInfoDengArr);

                ErlArray earrayAwardArray = erarr.Value[2] as ErlArray;
                List<AwardData> earsList = PlayerModel.Inst.ParseAward(earrayAwardArray, 1);

                ErlArray earrayCostArray = erarr.Value[3] as ErlArray;
                List<AwardData> earcostList = PlayerModel.Inst.ParseAward(earrayCostArray, 1);

                if (callBack != null)
                {
                    // The callback receives costs third and awards fourth, the reverse of their
                    // reply order.
                    callBack(eventDataList, playernearState, earcostList, earsList);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 解析用户数据列表
        /// </summary>
        /// <param name="explorerList"></param>
        /// <returns></returns>
        public List<MapArmyData> ParseMapXunFangPlayerInfoDataList(ErlArray explorerList)
        {
            // Each entry holds 0 uid, 1 name, 2 icon id, 3 army sid, and optional 4 start time and
            // 5 end time. Every entry is marked Map_Patrol1.
            List<MapArmyData> dataList = new List<MapArmyData>();
            for (int i = 0; i < explorerList.Value.Length; i++)
            {
                ErlArray playerDataInfo = explorerList.Value[i] as ErlArray;
                MapArmyData xunFangData = new MapArmyData();
                xunFangData.userUid = playerDataInfo.Value[0].GetValueString();
                xunFangData.userName = playerDataInfo.Value[1].GetValueString();
                xunFangData.userIconid = StringUtils.Str2Int(playerDataInfo.Value[2].GetValueString());
                xunFangData.armySid = StringUtils.Str2Int(playerDataInfo.Value[3].GetValueString());
                xunFangData.ServerState = FormationServerState.Map_Patrol1;
                if (playerDataInfo.Value.Length > 4)
                {
                    xunFangData.startTime = StringUtils.Str2Int(playerDataInfo.Value[4].GetValueString());
                }
                if (playerDataInfo.Value.Length > 5)
                {
                    xunFangData.endTime = StringUtils.Str2Int(playerDataInfo.Value[5].GetValueString());
                }
                dataList.Add(xunFangData);
            }
            return dataList;

        }

        /// <summary>
        /// 解析游历事件列表
        /// </summary>
        /// <param name="eventList"></param>
        /// <returns></returns>
        public List<MapPatrolEventData> ParseMapXunFangEventDataList(ErlArray eventList)
        {
            // Parses each entry with ParseMapXunFangEventData and keeps the reply order.
            List<MapPatrolEventData> patrolDataList = new List<MapPatrolEventData>();
            for (int i = 0; i<eventList.Value.Length;i++)
            {
                //事件
                ErlArray eventInfo = eventList.Value[i] as ErlArray;
                MapPatrolEventData patrolData = ParseMapXunFangEventData(eventInfo);
                patrolDataList.Add(patrolData);
            }
            return patrolDataList;
        }

        //解析游历事件
        public MapPatrolEventData ParseMapXunFangEventData(ErlArray tempdata)
        {
            MapPatrolEventData patrolData = new MapPatrolEventData();
            // Position 0 is not read. 1 is the happen time, 2 the ExploreEventConfig sid, 3 a
            // result flag, 4 costs, 5 awards, 6 role exp and 7 message values.
            patrolData.happenTime = StringUtils.Str2Int(tempdata.Value[1].GetValueString());
            long configSid = StringUtils.Str2Long(tempdata.Value[2].GetValueString());
            patrolData.config =
                ConfigManager.Instance.GetConfigFromDic<ExploreEventConfig>(configSid);
            patrolData.isWin = StringUtils.Str2Int(tempdata.Value[3].GetValueString()) == 0;

            ErlArray costArray = tempdata.Value[4] as ErlArray;
            patrolData.costList = PlayerModel.Inst.ParseAward(costArray, 1);

            ErlArray awardArray = tempdata.Value[5] as ErlArray;
            patrolData.awardList = PlayerModel.Inst.ParseAward(awardArray, 1);

            patrolData.formationRoleExp = StringUtils.Str2Int(tempdata.Value[6].GetValueString());

            ErlArray eventMsgArray = tempdata.Value[7] as ErlArray;
            patrolData.eventInfo = new List<string>();
            // This assignment sets the final isWin: any award or positive role exp counts as a
            // win, whatever the flag at position 3 held.
            patrolData.isWin = patrolData.awardList.Count>0 || patrolData.formationRoleExp>0;
            // Other keeps every message value and SunBing only the first. ZaoYu reads the first as
            // a RoleConfig sid and shows that role's name colored by quality; an empty ZaoYu array
            // adds nothing. Other event types leave eventInfo empty.
            switch (patrolData.config.EventType)
            {
                case ExploreEventType.Other:
                    for (int j = 0; j < eventMsgArray.Value.Length; j++)
                    {
                        patrolData.eventInfo.Add(eventMsgArray.Value[j].GetValueString());
                    }
                    break;
                case ExploreEventType.SunBing:
                    var tipsText = eventMsgArray.Value[0].GetValueString();
                    patrolData.eventInfo.Add(tipsText);
                    break;
                case ExploreEventType.ZaoYu:
                    if (eventMsgArray.Value.Length != 0)
                    {
                        long roleSid = StringUtils.Str2Long(eventMsgArray.Value[0].GetValueString());
                        RoleConfig config =
                            ConfigManager.Instance.GetConfigFromDic<RoleConfig>(roleSid);
                        string tsext = ColorTools.HandlerTextAddColorForquality(config.quality, config.name);
                        patrolData.eventInfo.Add(tsext);
                    }

                    break;
            }
            return patrolData;
        }

        /// <summary>
        /// 游历次数
        /// </summary>
        public void GetLookTime(CallBack callBack)
        {
            // The whole msg array goes to MapCityDefenceInfoModel.InitPatrolInfo before the
            // callback runs.
            ErlKVMessage km = new ErlKVMessage("/game/get_look_time");
            Access(km, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erKM = obj as ErlKVMessage;
                ErlArray erarr = erKM.GetValue("msg") as ErlArray;
                MapCityDefenceInfoModel.Inst.InitPatrolInfo(erarr);
                if (callBack != null)
                {
                    callBack();
                }
            }, NetDef.SendType.NORMAL);
        }

        #endregion
    }
}
