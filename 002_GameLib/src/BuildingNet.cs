/*
 * Wraps building-related server requests and pushes: upgrade and dismantle, harvest, queue cancel
 * and speed-up, research, barracks, war hall, trade dock conversion, online award boxes, city
 * weapons and flourish purchase. Each request method packs its arguments into an ErlKVMessage
 * addressed by a server path and sends it through the inherited Access with NORMAL send type. The
 * reply delegate returns without doing anything unless the receive state is Succeed, then reads
 * the "msg" ErlArray and passes parsed fields or the raw array to the caller's callback.
 * RegisterPush instead subscribes three GlobalNet push events, whose handlers write straight into
 * WarHallModel, DrillGroundModel and CityDefenceModel. The class keeps no state of its own, so
 * results reach the rest of the game only through callbacks and those shared models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Net;

namespace GameLib
{
    /// <summary>
    /// Every public request ends in a delegate handed to Access, and no caller callback runs when
    /// the receive state is not Succeed, so callers get no failure signal from this class.
    /// </summary>
    public class BuildingNet : GameNetBase
    {
        /// <summary>
        /// Subscribes the three push handlers defined further down; it has to run before those
        /// pushes arrive, or the models they update are not touched by them.
        /// </summary>
        public void RegisterPush()
        {
            WarHallInfo1Listen();
            WarHallInfo2Listen();
            CityWeaponUpdate();
        }

        /// <summary>
        /// 升级建筑
        /// </summary>
        /// <param name="_CallBack">
        /// int:返回值代码 
        /// int:剩余联边升级点 
        /// object:ErlArray(队列位置，开始时间，结束时间)
        /// </param>
        public void UpgradeBuilding(long _BuildingAreaSID, long  _SID, int _UpgradeType, int _QueuePos, CallBack<int, int, object> _CallBack)
        {
            // The building id travels as a decimal string, while the area id is narrowed to int
            // for the "pos" key, so area ids are expected to fit in an int.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/up");
            msg.AddValue("building_sid", new ErlString(_SID.ToString()));
            msg.AddValue("type", new ErlInt(_UpgradeType));
            msg.AddValue("pos", new ErlInt((int)_BuildingAreaSID));
            msg.AddValue("qid", new ErlInt(_QueuePos));
            // The anonymous delegate is the reply handler given to Access; the caller's callback
            // is invoked only from inside it.
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
                {
                    // On any receive state other than Succeed the handler returns before touching
                    // the reply, and the callback is skipped.
                    if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                    {
                        return;
                    }
                    ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                    // The is-check covers both a missing "msg" key and a value of another type;
                    // only after it passes are the three elements read.
                    if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                    {
                        ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;

                        // The first two elements are parsed with int.Parse, which throws
                        // FormatException on non-numeric text; the third element is passed on
                        // unparsed for the caller to unpack.
                        _CallBack(int.Parse(erlMsg.Value[0].GetValueString()), int.Parse(erlMsg.Value[1].GetValueString()), erlMsg.Value[2]);
                    }
                }, NetDef.SendType.NORMAL);
        }

        public void FinishBuildingUpgrade(long _BuildingAreaSID, long _BuildingSID, int _UpgradeType, CallBack<int, int, object> _CallBack)
        {
            // Completes an upgrade through up_over; unlike UpgradeBuilding it sends no queue slot,
            // yet its reply is decoded into the same three callback arguments.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/up_over");
            msg.AddValue("building_sid", new ErlString(_BuildingSID.ToString()));
            msg.AddValue("type", new ErlInt(_UpgradeType));
            msg.AddValue("pos", new ErlInt((int)_BuildingAreaSID));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;

                    _CallBack(int.Parse(erlMsg.Value[0].GetValueString()), int.Parse(erlMsg.Value[1].GetValueString()), erlMsg.Value[2]);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 拆除建筑
        /// </summary>
        /// <param name="_CallBack">
        /// int:返回值代码 
        /// int:剩余联边升级点 
        /// object:ErlArray(队列位置，开始时间，结束时间)
        /// </param>
        public void DismantleBuilding(long _BuildingAreaSID, long _SID, int _UpgradeType, int _QueuePos, CallBack<int, int, object> _CallBack)
        {
            // Same key layout as UpgradeBuilding, queue slot included, but addressed to the down
            // path.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/down");
            msg.AddValue("building_sid", new ErlString(_SID.ToString()));
            msg.AddValue("type", new ErlInt(_UpgradeType));
            msg.AddValue("pos", new ErlInt((int)_BuildingAreaSID));
            msg.AddValue("qid", new ErlInt(_QueuePos));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;

                    _CallBack(int.Parse(erlMsg.Value[0].GetValueString()), int.Parse(erlMsg.Value[1].GetValueString()), erlMsg.Value[2]);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void FinishBuildingDismantle(long _BuildingAreaSID, long _BuildingSID, int _UpgradeType, CallBack<int, object> _CallBack)
        {
            // The finish reply is shorter than the start reply: only a parsed result code and the
            // raw second element reach the callback.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/down_over");
            msg.AddValue("building_sid", new ErlString(_BuildingSID.ToString()));
            msg.AddValue("type", new ErlInt(_UpgradeType));
            msg.AddValue("pos", new ErlInt((int)_BuildingAreaSID));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;

                    _CallBack(int.Parse(erlMsg.Value[0].GetValueString()), erlMsg.Value[1]);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void BuildingDismantleCancle(long _BuildingAreaSID, long _BuildingSID, CallBack<int> _CallBack)
        {
            // Cancelling a dismantle sends just the building and area ids, with no type or queue
            // slot, and the callback receives only the parsed result code.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/down_cancel");
            msg.AddValue("building_sid", new ErlString(_BuildingSID.ToString()));
            msg.AddValue("pos", new ErlInt((int)_BuildingAreaSID));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;

                    _CallBack(int.Parse(erlMsg.Value[0].GetValueString()));
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 采集资源
        /// </summary>
        /// <param name="_SIDs">建筑/功能SID，多个以_隔开</param>
        /// <param name="_CallBack"></param>
        public void HarvestResource(string  _SIDs, CallBack<int, object> _CallBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/gain");
            // The ids string is sent exactly as given; nothing here splits, joins or checks it.
            msg.AddValue("building_sid", new ErlString(_SIDs));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;

                    _CallBack(int.Parse(erlMsg.Value[0].GetValueString()), erlMsg.Value[1]);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 取消队列项
        /// </summary>
        /// <param name="_BuildingSID">取消资源下，这个是要采集的建筑SID</param>
        /// <param name="_FunctionSID">请求升级或拆除时返回的建造/拆除请求SID</param>
        public void CancleQueue(long _BuildingSID, long _FunctionSID, CallBack<object> _CallBack = null)
        {
            // Both ids are sent as decimal strings, under building_sid and sid.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/queue_cancel");
            msg.AddValue("building_sid", new ErlString(_BuildingSID.ToString()));
            msg.AddValue("sid", new ErlString(_FunctionSID.ToString()));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;

                    // The whole reply array, not a parsed code, reaches the callback, and the
                    // null-conditional call makes the callback optional.
                    _CallBack?.Invoke(erlMsg);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void ImplementGain(int internalSid, CallBack<int> _CallBack)
        {
            // The int argument goes under the "type" key of the political path; only the parsed
            // first reply element comes back.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/political");
            msg.AddValue("type", new ErlInt(internalSid));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;

                    _CallBack(int.Parse(erlMsg.Value[0].GetValueString()));
                }
            }, NetDef.SendType.NORMAL);
        }

        public void DispatchOrCancleBuildingRole(int type, String _LinkRoleUID, CallBack _CallBack)
        {
            // Goes to the castle port rather than the building port, carrying the int type and the
            // role card uid as a string.
            ErlKVMessage msg = new ErlKVMessage("/game/castle_port/dispatch");
            msg.AddValue("type", new ErlInt(type));
            msg.AddValue("card_uid", new ErlString(_LinkRoleUID));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                // The reply body is never read: a Succeed receive state alone triggers the
                // optional callback.
                _CallBack?.Invoke();
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 开始发展科技
        /// </summary>
        public void StartDevelopment(long _BuildingSID, long _TechnologySID, int _Type, CallBack<int, int> _CallBack)
        {
            // Sends building and item ids as strings plus an int type; the callback gets the first
            // two reply elements parsed as ints.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/study");
            msg.AddValue("building_sid", new ErlString(_BuildingSID.ToString()));
            msg.AddValue("sid", new ErlString(_TechnologySID.ToString()));
            msg.AddValue("type", new ErlInt(_Type));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
                {
                    if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                    {
                        return;
                    }
                    ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                    if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                    {
                        ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;

                        _CallBack(int.Parse(erlMsg.Value[0].GetValueString()), int.Parse(erlMsg.Value[1].GetValueString()));
                    }
                }, NetDef.SendType.NORMAL);
        }

        public void FinishDevelopment(long _BuildingSID, long _TechnologySID, int _Type, CallBack<int, int, int> _CallBack)
        {
            // Uses the same keys as StartDevelopment on study_over, but parses three ints, so the
            // reply has to carry at least three numeric elements for the callback to run.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/study_over");
            msg.AddValue("building_sid", new ErlString(_BuildingSID.ToString()));
            msg.AddValue("sid", new ErlString(_TechnologySID.ToString()));
            msg.AddValue("type", new ErlInt(_Type));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;

                    _CallBack(int.Parse(erlMsg.Value[0].GetValueString()), int.Parse(erlMsg.Value[1].GetValueString()), int.Parse(erlMsg.Value[2].GetValueString()));
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 请求-士兵招募
        /// </summary>
        public void BarrackRecruit(long _BuildingSID, int _Number, int _Type = 0, CallBack<object> _CallBack = null)
        {
            // Type defaults to 0 and the callback is optional; the reply array is forwarded raw,
            // leaving all parsing to the caller.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/barracks");
            msg.AddValue("building_sid", new ErlString(_BuildingSID.ToString()));
            msg.AddValue("num", new ErlInt(_Number));
            msg.AddValue("type", new ErlInt(_Type));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState) {
                    if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                    {
                        return;
                    }
                    ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                    if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                    {
                        ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;
                        _CallBack?.Invoke(erlMsg);
                    }
                }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 领取士兵
        /// </summary>
        /// <param name="_CallBack"></param>
        public void BarrackRecruitFinish(long _BuildingSID, int _Type = 0, CallBack<int, int> _CallBack = null)
        {
            // Collects through barracks_over with the same default type; the first two reply
            // elements are parsed as ints for the optional callback.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/barracks_over");
            msg.AddValue("building_sid", new ErlString(_BuildingSID.ToString()));
            msg.AddValue("type", new ErlInt(_Type));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;
                    _CallBack?.Invoke(int.Parse(erlMsg.Value[0].GetValueString()), int.Parse(erlMsg.Value[1].GetValueString()));
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 领取士兵
        /// </summary>
        /// <param name="_CallBack"></param>
        public void BarrackRecruitFinishNEW(long _BuildingSID, CallBack<int> _CallBack = null)
        {
            // Sends only the building id; the reply check covers the message object, and just the
            // first element is converted with StringUtils.Str2Int for the optional callback.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/get_barracks_over");
            msg.AddValue("building_sid", new ErlString(_BuildingSID.ToString()));
            Access(msg, delegate (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;
                    _CallBack?.Invoke(StringUtils.Str2Int(erlMsg.Value[0].GetValueString()));
                }
            }, NetDef.SendType.NORMAL);
        }     



        /// <summary>
        /// 请求 - 领取兑换资源
        /// </summary>
        /// <param name="num"></param>
        /// <param name="_CallBack"></param>
        public void WarHallReceive(int num, CallBack _CallBack = null)
        {
            // Sends the amount under "num"; the callback carries no data and fires only when the
            // reply holds a "msg" array, whose contents are ignored.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/war_hill_receive");
            msg.AddValue("num", new ErlInt(num));
            Access(msg, delegate (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;
                    _CallBack?.Invoke();
                }
            }, NetDef.SendType.NORMAL);
        }


        public void WarHallInfo1Listen()
        {
            // Push handler for map_war_hill_num: the two elements overwrite SolderDepostiNum and
            // CurRecieveNum in WarHallModel's data.
            GlobalNet.addEvent("map_war_hill_num", delegate (ErlKVMessage msg)
            {
                ErlArray erlMsg = msg.GetValue("msg") as ErlArray;
                WarHallModel.Inst.Data.SolderDepostiNum = StringUtils.Str2Int(erlMsg.Value[0].GetValueString());
                WarHallModel.Inst.Data.CurRecieveNum = StringUtils.Str2Int(erlMsg.Value[1].GetValueString());
                
                // Dispatched only after both fields are written, so red point listeners for the
                // war hall bubble read the updated counts.
                Main.Inst.GlobalEvent.DispatchEvent((System.Enum)eNameUI.RedPoint_Update, new object[1]{RedPointType.BuildingBubble_WarHall});           
            });
        }

        public void WarHallInfo2Listen()
        {
            // Push handler for map_transport_num that adjusts WarHallModel and DrillGroundModel by
            // differences instead of assigning absolute values.
            GlobalNet.addEvent("map_transport_num", delegate (ErlKVMessage msg)
            {
                ErlArray erlMsg = msg.GetValue("msg") as ErlArray;
                int totalNum = StringUtils.Str2Int(erlMsg.Value[0].GetValueString());
                int transCurNum = StringUtils.Str2Int(erlMsg.Value[1].GetValueString());
                // delt is the part of the total not counted as current; for example totalNum 10
                // and transCurNum 4 give delt 6.
                int delt = totalNum - transCurNum;
                // With those numbers TransportTotalNum drops by 10 and CurTransportNum by 6, so
                // the stored values depend on every earlier push having been applied.
                WarHallModel.Inst.Data.TransportTotalNum -= totalNum;
                WarHallModel.Inst.Data.CurTransportNum -= delt;
                // The amount taken off CurTransportNum, 6 in the example, is added to the drill
                // ground's IdleSoldierCount.
                DrillGroundModel.Inst.Data.IdleSoldierCount += delt;
            });
        }

        /// <summary>
        /// 商船 - 资源转换
        /// </summary>
        public void TradeDockConvert(long _BuildingSID, ResType costRes,Dictionary<ResType,long> resDic, CallBack<object> _CallBack = null)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/exchange_resouce");
            // The spent resource is encoded as its 1-based position in TradeDockModel._resList, so
            // index 1 goes out as type 2; if costRes is absent, IndexOf gives -1 and type becomes
            // 0.
            int resindex = TradeDockModel._resList.IndexOf(costRes);
            msg.AddValue("type", new ErlInt( resindex + 1));
            // j walks the whole list while i counts only the keys written, so the keys stay
            // consecutive even though the spent resource is skipped.
            int j = 0;
            int i = 1;

            // With a four-entry list and costRes at index 1, entries 0, 2 and 3 are sent as S1, S2
            // and S3 in list order.
            while (j < TradeDockModel._resList.Count)
            {
                if (TradeDockModel._resList[j] != costRes)
                {
                    string key = "S" + i;
                    i++;
                    // resDic needs an entry for every listed resource other than costRes, or the
                    // indexer throws KeyNotFoundException; the long amount is narrowed to int for
                    // ErlInt.
                    long value = resDic[TradeDockModel._resList[j]];
                    msg.AddValue(key, new ErlInt((int)value));
                }
                j++;
            }

            Access(msg, delegate (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                // The reply is cast without the is-check used elsewhere, so the optional callback
                // can be handed null when "msg" is not an array.
                ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;
                _CallBack?.Invoke(erlMsg);
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 请求奖励箱子
        /// </summary>
        public void TackAwardBox(CallBack<ErlArray> onComplete) //请求奖励箱子
        {
            ErlKVMessage msg = new ErlKVMessage("/game/online_award/award");
            Access(msg, delegate (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                // On a failed receive the award is not requested again; the refresh path is
                // queried and its type and time reset TradeDockModel's countdown, and onComplete
                // is never called.
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    GetInfoAwardBox((messageData) =>
                    {
                        // The first element is read as the type and the second as a long time,
                        // both through StringUtils conversions.
                        int type = StringUtils.Str2Int(messageData.Value[0].GetValueString());
                        long time = StringUtils.Str2Long(messageData.Value[1].GetValueString());
                        TradeDockModel.Inst.Data.InitTradeDockData(type, time);//更新倒计时结束时间
                    });
                    return;

                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;
                // A reply without an array ends the handler with no callback.
                if (erlMsg== null)
                {
                    return;
                }
                onComplete?.Invoke(erlMsg);
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 刷新资源奖励
        /// </summary>
        /// <param name="onComplete">
        /// [int erl_result_code,int Type,long time]
        /// </param>
        public void RefreshAwardBox(CallBack<ErlArray> onComplete)
        {
            // Shares the online_refresh path with GetInfoAwardBox, and the two bodies are
            // identical: a non-null reply array goes to the optional callback.
            ErlKVMessage msg = new ErlKVMessage("/game/online_award/online_refresh");
            Access(msg, delegate (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;
                if (erlMsg == null)
                {
                    return;
                }
                onComplete?.Invoke(erlMsg);
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 刷新资源奖励
        /// </summary>
        public void GetInfoAwardBox(CallBack<ErlArray> onComplete)
        {
            // The same request as RefreshAwardBox; TackAwardBox calls this one for its failure
            // fallback.
            ErlKVMessage msg = new ErlKVMessage("/game/online_award/online_refresh");
            Access(msg, delegate (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;
                if (erlMsg==null)
                {
                    return;
                }
                onComplete?.Invoke(erlMsg);
            }, NetDef.SendType.NORMAL);
        }


        /// <summary>
        /// 使用道具增加时间
        /// </summary>
        /// <param name="_CallBack"></param>
        public void UseQueueSpeedItem(long _BuildingSID, long _FunctionSID, long _UseItemSID, int _Num, CallBack<ErlArray> _CallBack = null)
        {
            // Unlike the other requests, the count is sent as an ErlString rather than an ErlInt,
            // so all four values go out as decimal strings.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/reduce_queue_time");
            msg.AddValue("building_sid", new ErlString(_BuildingSID.ToString()));
            msg.AddValue("sid", new ErlString(_FunctionSID.ToString()));
            msg.AddValue("psid", new ErlString(_UseItemSID.ToString()));
            msg.AddValue("num", new ErlString(_Num.ToString()));
            Access(msg, delegate (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                // The array is forwarded without a type check, so the optional callback may
                // receive null.
                ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;
                _CallBack?.Invoke(erlMsg);
            }, NetDef.SendType.NORMAL);
        }

        public void MakeDefence(int _BuildingSID,int num,int type,CallBack<ErlArray> _CallBack)
        {
            // Here the building id is an int sent as ErlInt under "sid", whereas most methods
            // above send building ids as strings.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/city_weapon_make");
            msg.AddValue("sid", new ErlInt(_BuildingSID));
            msg.AddValue("num", new ErlInt(num));
            msg.AddValue("type", new ErlInt(type));                        
            Access(msg,delegate (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage !=null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray;
                    _CallBack?.Invoke(erlMsg);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void OverMakeDefence(int type, CallBack<ErlArray> _CallBack)
        {
            // Only the type is sent; the reply array is passed through unparsed, in the layout
            // noted beside the cast.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/city_weapon_over");            
            msg.AddValue("type", new ErlInt(type));
            Access(msg, delegate (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray; //[erl_result_code,[[Num,Type]]/{Error},time | null]
                    _CallBack?.Invoke(erlMsg);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void CancleMakeDefence(CallBack<ErlArray> _CallBack)
        {
            // The cancel request carries no arguments; the reply array goes to the callback raw.
            ErlKVMessage msg = new ErlKVMessage("/game/building_port/city_weapon_cancle");
            Access(msg, delegate (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                if (RevMessage != null && RevMessage.GetValue("msg") is ErlArray)
                {
                    ErlArray erlMsg = RevMessage.GetValue("msg") as ErlArray; //[erl_result_code,[[Num,Type]]/{Error},time | null]
                    _CallBack?.Invoke(erlMsg);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void CityWeaponUpdate()
        {
            // Push handler for city_weapon_update: the whole array is handed to
            // CityDefenceModel.Instance.Init.
            GlobalNet.addEvent("city_weapon_update", delegate (ErlKVMessage msg)
            {
                ErlArray erlMsg = msg.GetValue("msg") as ErlArray; //[[Num,Type] or Error,time | null]
                // A push whose "msg" is missing or not an array is dropped, leaving the model as
                // it was.
                if (erlMsg !=null)
                {
                    CityDefenceModel.Instance.Init(erlMsg);
                }
            });
        }

        /// <summary>
        /// Buys the missing flourish with diamonds. The reply is [flourish, last recovery time].
        /// </summary>
        public void BuyFlourish(CallBack _CallBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/castle_port/buy_flourish");
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if (_ReceiveState != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage RevMessage = _ReturnMessage as ErlKVMessage;
                // Both the message and the array are null-checked here, and at least two elements
                // are required before anything is read.
                ErlArray erlMsg = RevMessage == null ? null : RevMessage.GetValue("msg") as ErlArray;
                if (erlMsg != null && erlMsg.Value.Length > 1)
                {
                    // The model is updated before the callback, so the callback sees the new
                    // flourish values; a shorter reply updates nothing and skips the callback.
                    PlayerModel.Inst.InitFlourish(StringUtils.Str2Int(erlMsg.Value[0].GetValueString()), StringUtils.Str2Int(erlMsg.Value[1].GetValueString()));
                    _CallBack?.Invoke();
                }
            }, NetDef.SendType.NORMAL);
        }

    }
}
