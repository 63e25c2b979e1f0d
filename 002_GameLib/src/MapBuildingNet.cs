/*
 * Sends map building and town requests to the game server, and hands each reply's "msg" field to a
 * callback supplied by the caller. Each request method builds an ErlKVMessage for one port path,
 * adds mostly ErlInt fields, and passes it to the inherited Access together with a reply handler.
 * OperateCityDefence and NoticePrductComplete look the building up in MapTownModel. They and the
 * speed-up request then turn it into a server id through GetServerSidByLocalType.
 * RegistMapBuildingBroadcast subscribes a push handler that sends fight state changes to
 * MapBuildingModel or to the player's sociaty.
 */
using System;
using HonorCore;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// Client side of the map building endpoints. Each request is sent with SendType.NORMAL, and
    /// its callback runs only when the receive state is Succeed. On any other state the caller's
    /// callback is never invoked, so UI waiting on it must not depend on a failure reply.
    /// </summary>
    public class MapBuildingNet : GameNetBase
    {
        #region 广播数据注册

        /// <summary>
        /// Registers the fight state push handler. Each call hands one more handler to
        /// GlobalNet.addEvent, so call it once during setup.
        /// </summary>
        public void RegistMapBuildingBroadcast()
        {
            MapFightingStateUpdateBroadcast();
        }

        #endregion

        #region 请求

        /// <summary>
        /// Asks the server to create a building at map point puid, with bsid and tsid forwarded
        /// unchanged. The reply's "msg" is cast to ErlArray, so a value of any other type reaches
        /// the callback as null.
        /// </summary>
        public void CreateMapBuilding(int point, int bSid, int tSid, CallBack<object> callBack)
        {
            var req = new ErlKVMessage("/game/map_build_port/create");
            req.AddValue("puid", new ErlInt(point));
            req.AddValue("bsid", new ErlInt(bSid));
            req.AddValue("tsid", new ErlInt(tSid));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                // A Succeed reply must carry an ErlKVMessage, because a null result from this cast
                // would throw on GetValue below.
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Donates wood, mineral and iron to building bsid in town tsid. When the three amounts add
        /// up to 0 (for example 0, 0, 0), no request is sent and the callback is never called.
        /// </summary>
        public void CreateDonateMapBuilding(int bSid, int tSid, int woodNum, int mineralNum, int ironNum,CallBack<object> callBack)
        {
            if (woodNum + mineralNum + ironNum == 0)
            {
                return;
            }
            var req = new ErlKVMessage("/game/map_build_port/donate");
            req.AddValue("bsid", new ErlInt(bSid));
            req.AddValue("tsid", new ErlInt(tSid));
            req.AddValue("wnum", new ErlInt(woodNum));
            req.AddValue("mnum", new ErlInt(mineralNum));
            req.AddValue("inum", new ErlInt(ironNum));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                var msg = obj as ErlKVMessage;
                // This handler forwards the raw "msg" value without the ErlArray cast, so the
                // callback gets whatever type the server returned.
                var data = msg.GetValue("msg");
                if (callBack != null)
                {
                    callBack(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Fetches the building data for town tsid and building bsid, and passes the reply on as
        /// ErlArray.
        /// </summary>
        public void GetSociaBuildingList(int tsid, int bsid, CallBack<object> callBack)
        {
            var req = new ErlKVMessage("/game/map_build_port/get_map_build");
            Log.Debug(string.Format("向服务器请求城池建筑数据 tsid:{0} bsid:{1}", tsid, bsid));
            req.AddValue("tsid", new ErlInt(tsid));
            req.AddValue("bsid", new ErlInt(bsid));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Uses the same zero-sum guard as the donate request, but names the target by map point
        /// puid instead of by bsid and tsid.
        /// </summary>
        public void UpgradeSociaMapBuilding(int puid, int woodNum, int mineralNum, int ironNum,CallBack<object> callBack)
        {
            if (woodNum + mineralNum + ironNum == 0)
            {
                return;
            }
            var req = new ErlKVMessage("/game/map_build_port/uplevel_donate");
            req.AddValue("puid", new ErlInt(puid));
            req.AddValue("wnum", new ErlInt(woodNum));
            req.AddValue("mnum", new ErlInt(mineralNum));
            req.AddValue("inum", new ErlInt(ironNum));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Sends only tsid and bsid to the uplevel_donate path, with no resource amounts. Because
        /// there is no zero check, the request is always sent.
        /// </summary>
        public void UpgradeTownBuilding(int tsid, int bsid,CallBack<object> onCompleted)
        {
            var req = new ErlKVMessage("/game/map_build_port/uplevel_donate");
            req.AddValue("tsid", new ErlInt(tsid));
            req.AddValue("bsid", new ErlInt(bsid));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (onCompleted != null)
                {
                    onCompleted(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        #region 拆除建筑

        /// <summary>
        /// 设置拆除建筑排序,规则 战斗》拆迁中》建造中》维护中》升级中》空
        /// </summary>
        private int SetSort(MapTileBuildingData data)
        {
            // Turns a building state into a rank where a higher value sorts first: Atk gives 6 and
            // each later state one less, down to Idle at 1. None, or any state not listed, stays
            // 0.
            var value = 0;
            switch (data.GetCurBuildingState())
            {
                case MapBuildingState.Atk:
                    value = 6;
                    break;
                case MapBuildingState.Destorying:
                    value = 5;
                    break;
                case MapBuildingState.Building:
                    value = 4;
                    break;
                case MapBuildingState.Repairing:
                    value = 3;
                    break;
                case MapBuildingState.Upgrading:
                    value = 2;
                    break;
                case MapBuildingState.Idle:
                    value = 1;
                    break;
                case MapBuildingState.None:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Compares for descending order. SortList(6, 1) returns -1, which places an attacked
        /// building (6) ahead of an idle one (1), and equal ranks return 0.
        /// </summary>
        private int SortList(int a, int b)
        {
            if (a > b)
                return -1;
            else if (a < b)
                return 1;
            else
                return 0;
        }
       
        #endregion

        /// <summary>
        /// 拆除建筑
        /// </summary>
        public void DestroyMapBuilding(int puid, CallBack<object> callBack)
        {
            // Asks the server to demolish the building at map point puid. The cancel request below
            // uses the same puid key.
            var req = new ErlKVMessage("/game/map_build_port/destroy");
            req.AddValue("puid", new ErlInt(puid));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 取消拆迁
        /// </summary>
        public void CancelDestroyMapBuilding(int puid, CallBack<object> callBack)
        {
            var req = new ErlKVMessage("/game/map_build_port/cancel_destroy");
            req.AddValue("puid", new ErlInt(puid));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Asks for details of map point puid, and sends sindex alongside the point.
        /// </summary>
        public void GetBuildingInfo(int point, int sindex, CallBack<object> callBack)
        {
            var req = new ErlKVMessage("/game/map_build_port/view");
            req.AddValue("puid", new ErlInt(point));
            req.AddValue("sindex", new ErlInt(sindex));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Goes through the town port instead of the map building port. The callback is typed
        /// CallBack&lt;ErlArray&gt;, so callers get the array without casting it.
        /// </summary>
        public void GetTownBuildingData(int tsid, CallBack<ErlArray> onComplete)
        {
            var req = new ErlKVMessage("/game/town_port/get_town_info");
            Log.Debug(string.Format("向服务器请求城池建筑数据 tsid:{0}", tsid));
            req.AddValue("tsid", new ErlInt(tsid));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (onComplete != null)
                {
                    onComplete(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void OperateCityDefence(int tsid,Def.TownBuildingType buildingType,int index,int num, MapBuildingOperateType operateType,CallBack onComplete)
        {
            // The type that GetServerSidByLocalType reports is not sent here; the request's "type"
            // field carries operateType instead.
            int type = 0;
            // Each call in this chain is made on the result of the previous one, so the town and
            // its building at this type and index must already be loaded in MapTownModel before
            // any request goes out.
            int sId = GetServerSidByLocalType(MapTownModel.Instance.GeTileTownData(tsid).GetTileBuildingDataByIndex(buildingType, index), out type);
            var req = new ErlKVMessage("/game/map_build_port/product_goods");
            Log.Debug(string.Format("向服务器请求城防建造 tsid:{0} 城防编号:{1} 数量:{2}", tsid, sId, num));
            req.AddValue("tsid", new ErlInt(tsid));
            req.AddValue("product_sid", new ErlInt(sId));
            req.AddValue("num", new ErlInt(num));
            req.AddValue("type", new ErlInt((int) operateType));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                var msg = obj as ErlKVMessage;
                // onComplete takes no arguments, so it only signals that the server replied with
                // Succeed.
                var data = msg.GetValue("msg") as ErlByteArray;
                if (onComplete != null)
                {
                    onComplete();
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Turns a local town building into the id the server expects. For a city defence, index 0
        /// gives the JuMa storage goods config id and index 1 the Bower id, both with type 2. A bow
        /// tower uses its position integer with type 1. Any other building type gives sid 0 and
        /// type 0, and a city defence with any other index gives sid 0 with type 2.
        /// </summary>
        private int GetServerSidByLocalType(MapTileTownBuildingData tileTownBuildingData, out int type)
        {
            int sId = 0;
            type = 0;
            // This is read before the switch, so the parent town and its storage data must exist
            // even for bow towers, which never use it.
            var buildingData = tileTownBuildingData.ParenTileTownData.CurBuildingStorageData.AllStorageGoodsConfigs;
            switch (tileTownBuildingData.TownBuildingType)
            {
                case Def.TownBuildingType.CityDefence:
                    if (tileTownBuildingData.BuildingIndex == 0)
                    {
                        sId = (int)buildingData[TownStorageGoodsType.JuMa].id;
                    }
                    else if (tileTownBuildingData.BuildingIndex == 1)
                    {
                        sId = (int)buildingData[TownStorageGoodsType.Bower].id;
                    }
                    type = 2;
                    break;
                case Def.TownBuildingType.BowTower:
                    sId = tileTownBuildingData.GetPosInt;
                    type = 1;
                    break;
            }
            return sId;
        }

        /// <summary>
        /// Reports that production finished, using the same building key as OperateCityDefence.
        /// Here the sid is sent as goods_sid rather than product_sid.
        /// </summary>
        public void NoticePrductComplete(int tsid, Def.TownBuildingType buildingType, int index,CallBack<ErlArray> onComplete)
        {
            int type;
            int sId = GetServerSidByLocalType(MapTownModel.Instance.GeTileTownData(tsid).GetTileBuildingDataByIndex(buildingType, index), out type);
            var req = new ErlKVMessage("/game/map_build_port/product_goods_finish");
            Log.Debug(string.Format("向服务器通知城防建造完成 tsid:{0} 城防编号:{1}", tsid, sId));
            req.AddValue("tsid", new ErlInt(tsid));
            req.AddValue("goods_sid", new ErlInt(sId));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (onComplete != null)
                {
                    onComplete(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Applies an operation to the town building at map position uvPos. The position is sent
        /// under the puid key, together with the integer value of the operation type.
        /// </summary>
        public void RequireBuildingOperate(int tsid, int uvPos, MapBuildingOperateType operateType, CallBack onComplete)
        {
            var req = new ErlKVMessage("/game/map_build_port/handle_town_build");
            Log.Debug(string.Format("向服务器请求地图建筑操作 tsid:{0} uvPos:{1} type:{2}", tsid, uvPos, operateType));
            req.AddValue("tsid", new ErlInt(tsid));
            req.AddValue("puid", new ErlInt(uvPos));
            req.AddValue("type", new ErlInt((int)operateType));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlByteArray;
                if (onComplete != null)
                {
                    onComplete();
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// bsid is a long but is cast to int for ErlInt, so values outside the int range do not
        /// reach the server intact.
        /// </summary>
        public void OperateInsideBuilding(int tsid, long bsid, MapBuildingOperateType operateType, CallBack onComplete)
        {
            var req = new ErlKVMessage("/game/map_build_port/uplevel_building");
            Log.Debug(string.Format("向服务器请求瞭望塔操作 tsid:{0}", tsid));
            req.AddValue("tsid", new ErlInt(tsid));
            req.AddValue("bsid", new ErlInt((int)bsid));
            req.AddValue("type", new ErlInt((int)operateType));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlByteArray;
                if (onComplete != null)
                {
                    onComplete();
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Takes the building object directly instead of tsid and index, so MapTownModel is not
        /// consulted and the town sid comes from the building's parent. Unlike the other callers,
        /// this one sends the derived type, for example 1 for a bow tower and 2 for a city defence.
        /// </summary>
        public void TownBuildingOperateSpeedUp(MapTileTownBuildingData tileTownBuildingData,
            int psid, int num, CallBack onComplete)
        {
            int type = 0;
            int detailSid = GetServerSidByLocalType(tileTownBuildingData, out type);
            var req = new ErlKVMessage("/game/map_build_port/reduce_cd");
            Log.Debug(string.Format("向服务器请求城池建筑道具加速 tsid:{0} psid:{1} detailSid:{2} type:{3} num:{4}", tileTownBuildingData.ParenTileTownData.InfoSid, psid, detailSid, type, num));
            req.AddValue("tsid", new ErlInt((int)tileTownBuildingData.ParenTileTownData.InfoSid));
            req.AddValue("psid", new ErlInt(psid));
            req.AddValue("p_b_g_id", new ErlInt(detailSid));
            req.AddValue("num", new ErlInt(num));
            req.AddValue("type", new ErlInt(type));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlByteArray;
                if (onComplete != null)
                {
                    onComplete();
                }
            }, NetDef.SendType.NORMAL);
        }
        #endregion

        /// <summary>
        /// The start point is sent as an ErlString holding its decimal text, so 1024 goes out as
        /// "1024", while gid stays an ErlInt.
        /// </summary>
        public void MapArmyRecall(int gid, int startPosInt, CallBack<object> callBack)
        {
            var req = new ErlKVMessage("/game/fight/occ_recall");
            req.AddValue("gid", new ErlInt(gid));
            req.AddValue("point_uid", new ErlString(startPosInt.ToString()));
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// pos is sent under mb_puid and tpuid under puid. The two ints share a type, so swapping
        /// them at the call site still compiles.
        /// </summary>
        public void AtkFlyOtherCity(int pos, int tpuid, CallBack<Object> callBack)
        {
            var req = new ErlKVMessage("/game/map_build_port/fly");
            req.AddValue("mb_puid", new ErlInt(pos));
            req.AddValue("puid", new ErlInt(tpuid));
            
            Access(req, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) return;
                var msg = obj as ErlKVMessage;
                var data = msg.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(data);
                }
            }, NetDef.SendType.NORMAL);
        }

        #region 军团战争权限广播
        public void MapFightingStateUpdateBroadcast()
        {
            GlobalNet.addEvent("map_build_fight", (msg) =>
            {
                // The payload is read as a two-element array, [uid, flag]. Index 0 is compared as
                // a string with the player's own sociaty uid.
                var sendMsg = msg.GetValue("msg") as ErlArray;
                var strUid = sendMsg.Value[0].GetValueString();
                var bFight = StringUtils.Str2Bool(sendMsg.Value[1].GetValueString());
                if (strUid == SociatySystemModel.Inst.GetMySociatyUid())
                {
                    // When the uid matches, the sociaty-wide fighting state is updated instead of
                    // a single building's state.
                    MapBuildingModel.Instance.UpdateSociatyFightingState(bFight);
                }
                else
                {
                    // Otherwise the uid is parsed as a long tile id, and only that building's
                    // fight flag changes.
                    var iTile = StringUtils.Str2Long(strUid);
                    MapBuildingModel.Instance.UpdateMapBuildingFightState(iTile, bFight); 
                }
            }, false);
        }
        #endregion
    }
}
