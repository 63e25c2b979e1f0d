/*
 * Sends formation (garray) and garrison requests to the server as ErlKVMessage key-value messages
 * and routes the replies either to caller callbacks or into FormationManager.Instance. Each
 * request names a server route, adds its int or string parameters, and passes a reply handler to
 * the inherited Access method. Most handlers run the callback only when the reply's "msg" text
 * equals "ok". Some requests keep their callback in a field rather than a closure, so the handler
 * runs whatever callback the latest call stored. The listener methods register handlers for
 * server-pushed events through GlobalNet.addEvent, and FormationRegisterPush installs the
 * garray_status listener.
 */
using System;

using UnityEngine;
using HonorCore;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Net.Erl;

using NetDef = HonorCore.Net.NetDef;

namespace GameLib
{
    /// <summary>
    /// The only state kept here is pending callbacks for handlers passed by method reference;
    /// formation data itself lives in FormationManager.
    /// </summary>
    public class FormationNet : GameNetBase
    {
        /// <summary>
        /// Fetches the formations of group gid and registers each element of the reply array with
        /// FormationManager under that gid as an SlgFormation. It then passes the whole array to
        /// the callback. With a reply of three arrays, AddFormationData runs three times before the
        /// callback receives all three. On a failed state nothing runs, including the callback.
        /// </summary>
        public void UpdateGarray(int gid, CallBack<object> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/get_garray_by_gid");
            msg.AddValue("gid", new ErlInt(gid));

            // The lambda captures gid and callback, so overlapping UpdateGarray calls each keep
            // their own values, unlike the field-based handlers further down.
            this.Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage kv = obj as ErlKVMessage;

                if (state == NetDef.ReceiveFunState.Succeed)
                {
                    ErlArray formationArr = kv.GetValue("msg") as ErlArray;

                    // Data is stored before the callback runs, so the callback already sees the
                    // updated FormationManager state.
                    for (int i = 0; i < formationArr.Value.Length; i++)
                    {
                        FormationManager.Instance.AddFormationData(gid, new FormationData(formationArr.Value[i] as ErlArray, ShowFormationType.SlgFormation, true, false));
                    }

                    if (callback != null)
                    {
                        callback(formationArr);
                    }
                }
            }, NetDef.SendType.NORMAL);
        }

        //同一编队下交换武将位置, 不暴露index
        public void ExchangeCardInSameFormation(int formationIndex, int pos1, int pos2, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/exchange_garray_pos");
            // The formationIndex argument goes out under the key gid.
            msg.AddValue("gid", new ErlInt(formationIndex));
            msg.AddValue("pos1", new ErlInt(pos1));
            msg.AddValue("pos2", new ErlInt(pos2));

            this.Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage kv = obj as ErlKVMessage;

                // The reply is read as an ErlAtom here. The handler ignores state and decides only
                // by the text: "ok" runs the callback, and any other result is dropped with no
                // call.
                ErlAtom rec = kv.GetValue("msg") as ErlAtom;
                string result = rec.GetValueString();

                if (result.Equals("ok"))
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }, NetDef.SendType.NORMAL);
        }

        //同一编队下修改武将, 不暴露index
        public void ChangeCardInSameFormation(string roleUid, int gid, int index, CallBack callback)
        {
            // Posts to the same change_card route as ChangeCardInDifferentFormation. On the wire
            // the two differ only in that one sends an already_gid key and this one does not.
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/change_card");
            msg.AddValue("card_uid", new ErlString(roleUid));
            msg.AddValue("gid", new ErlInt(gid));
            msg.AddValue("index", new ErlInt(index));

            this.Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage kv = obj as ErlKVMessage;

                // Same pattern as the swap: state is not checked, and only an "ok" string triggers
                // the callback.
                ErlString rec = kv.GetValue("msg") as ErlString;
                string result = rec.GetValueString();

                if (result.Equals("ok"))
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }, NetDef.SendType.NORMAL);
        }

        //在同一位置调换不同编队之间的武将
        public void ChangeCardInDifferentFormation(string roleUid, int nowGid, int targetGid, int index, CallBack callback)
        {
            // Carries both the current group (already_gid) and the target group (gid), so the
            // server is told which formation the card leaves and which one it joins.
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/change_card");
            msg.AddValue("card_uid", new ErlString(roleUid));          //想要调换过去的武将
            msg.AddValue("already_gid", new ErlInt(nowGid));           //当前编队gid
            msg.AddValue("gid", new ErlInt(targetGid));                //想要上阵的编队gid
            msg.AddValue("index", new ErlInt(index));                  //位置, 调遣时不需要指定pos, 此时客户端传参index需要为0

            this.Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage kv = obj as ErlKVMessage;

                ErlString rec = kv.GetValue("msg") as ErlString;
                string result = rec.GetValueString();

                if (result.Equals("ok"))
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }, NetDef.SendType.NORMAL);
        }

        //设置武将上阵兵种
        public void SetSoldier(int gid, string uidNums, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/set_soldiers");

            msg.AddValue("gid", new ErlInt(gid));
            // The whole soldier assignment travels as one string under uid_nums. This method
            // neither parses nor checks its format.
            msg.AddValue("uid_nums", new ErlString(uidNums));

            this.Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage kv = obj as ErlKVMessage;

                ErlString result = kv.GetValue("msg") as ErlString;

                string resultStr = result.GetValueString();

                if (resultStr.Equals("ok"))
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }, NetDef.SendType.NORMAL);
        }

        //设置上阵武将兵种(一键满)
        public void SetSoldiersOneKey(int gid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/set_soldiers_one_key");

            msg.AddValue("gid", new ErlInt(gid));

            // Unlike the other handlers, this one calls the callback on failure as well as on
            // success. A caller therefore cannot tell the outcome from the callback alone.
            this.Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage kv = obj as ErlKVMessage;
                // retArray is read before the state check but used only on the success path.
                ErlArray retArray = kv.GetValue("msg") as ErlArray;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    return;
                }
                // Uses the same FormationManager entry point as the garray_auto_add_soldiers push
                // listener. One-key fill and pushed auto-supply therefore update local state the
                // same way.
                FormationManager.Instance.OnReceiveGarrisonAutoAddSoilder(retArray);

                if (callback != null)
                {
                    callback();
                }

            }, NetDef.SendType.NORMAL);

        }

        ///设置36星武学
        public void SetSkill36(int sid, int gid, int index, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/set_skill36");

            // sid, gid and index are sent as given, with no range check. The callback runs only
            // when the reply text is "ok".
            msg.AddValue("sid", new ErlInt(sid));
            msg.AddValue("gid", new ErlInt(gid));
            msg.AddValue("index", new ErlInt(index));

            this.Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage kv = obj as ErlKVMessage;

                ErlString result = kv.GetValue("msg") as ErlString;
                string res = result.GetValueString();

                if (res.Equals("ok"))
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }, NetDef.SendType.NORMAL);
        }

        //查看其他玩家编队
        public void SendGetOtherGarry(string uid, int teamId, CallBack<object> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/get_other_garray");
            msg.AddValue("ruid", new ErlString(uid));
            msg.AddValue("gid", new ErlInt(teamId));
            // Hands the raw reply array to the callback without storing it in FormationManager,
            // unlike UpdateGarray.
            this.Access(msg, (c, obj, state) =>
            {
                ErlKVMessage kv = obj as ErlKVMessage;
                // A null reply, or a msg value that is not an ErlArray, ends the handler silently
                // without calling back.
                if (kv == null)
                {
                    return;
                }
                if (kv.GetValue("msg") is ErlArray)
                {
                    ErlArray arr = kv.GetValue("msg") as ErlArray;
                    if (callback != null)
                    {
                        callback(arr);
                    }
                }
            }, NetDef.SendType.NORMAL);
        }
        #region 军团守卫相关处理　
        /// <summary>
        /// The optional callback is stored in m_garrisonInfoCallBack before sending, and the reply
        /// handler reads it later. A second call before the reply arrives replaces the first call's
        /// callback.
        /// </summary>
        public void SendGetGarrisonInfo(CallBack callBack = null)
        {
            m_garrisonInfoCallBack = callBack;
            ErlKVMessage msg = new ErlKVMessage("/game/garrison_port/get_garrison");
            this.Access(msg, OnGetGarrisonInfoBack, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Ignores state and acts only when msg is an array. It loads that array into
        /// FormationManager through InitGarrisonData and only then runs the stored callback.
        /// </summary>
        void OnGetGarrisonInfoBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            var kv = obj as ErlKVMessage;

            if (kv == null)
            {
                return;
            }

            if (kv.GetValue("msg") is ErlArray)
            {
                var arrayData = kv.GetValue("msg") as ErlArray;
                FormationManager.Instance.InitGarrisonData(arrayData);
                if (m_garrisonInfoCallBack!=null)
                {
                    m_garrisonInfoCallBack();
                }
            }
        }
        /// <summary>
        /// On a failed state whose msg text is "garray_error", asks FormationManager to refresh
        /// formation teamIndex from the server, then returns without calling back. Other failures
        /// also return with no call. On success the callback runs only if a reply message was
        /// received.
        /// </summary>
        public void SendSetGarrisonTeam(int teamIndex, CallBack back)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garrison_port/up_garray");
            msg.AddValue("gid", new ErlInt(teamIndex));
            this.Access(msg, (c, obj, state) =>
            {
                var kv = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    var errorCode = kv.GetValue("msg");
                    if (errorCode.GetValueString().Equals("garray_error"))
                    {
                        FormationManager.Instance.UpdateFormationDataForServer(teamIndex);
                    }
                    return;
                }
                if (kv != null)
                {
                    if (back != null)
                    {
                        back();
                    }
                }
            }, NetDef.SendType.NORMAL);
        }
        /// <summary>
        /// Only the cancel, repatriate and auto-supply Send methods assign this field, and no
        /// handler clears it. After a reply, the stored callback stays in place until the next of
        /// those calls replaces it.
        /// </summary>
        CallBack m_garrisonTeamCallBack;
        /// <summary>
        /// Set by SendGetGarrisonInfo and read by OnGetGarrisonInfoBack.
        /// </summary>
        CallBack m_garrisonInfoCallBack;

        public void SendCancelGarrisonTeam(CallBack back)
        { 
            ErlKVMessage msg = new ErlKVMessage("/game/garrison_port/down_garray");
            // m_garrisonTeamCallBack is shared with repatriate and auto-supply requests; overlapping calls of
            // any of these three overwrite each other's callback.
            m_garrisonTeamCallBack = back;
            this.Access(msg, OnReceiveCancelGarrisonTeamBack, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Runs the shared callback only on a successful state with a non-null reply. The reply's
        /// contents are not read.
        /// </summary>
        void OnReceiveCancelGarrisonTeamBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                return;
            }

            var kv = obj as ErlKVMessage;
            if (kv != null)
            {
                if (m_garrisonTeamCallBack!=null)
                {
                    m_garrisonTeamCallBack();
                }
            }
        }

        public void SendRepatriateGarrisonTeam(string uid,int teamIndex, string pos, CallBack back)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garrison_port/repatriate");
            // The target player goes under ruid and the pos argument under puid.
            msg.AddValue("ruid", new ErlString(uid));
            msg.AddValue("gid", new ErlInt(teamIndex));
            msg.AddValue("puid", new ErlString(pos));
            // Shares m_garrisonTeamCallBack with cancel and auto-supply, so only the most recently issued of
            // those requests gets its callback.
            m_garrisonTeamCallBack = back;
            this.Access(msg, OnReceiveRepatriatelGarrisonTeamBack, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Same success-only pattern as the cancel handler, using the same shared callback field.
        /// </summary>
        void OnReceiveRepatriatelGarrisonTeamBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                return;
            }

            var kv = obj as ErlKVMessage;
            if (kv != null)
            {
                if (m_garrisonTeamCallBack!=null)
                {
                    m_garrisonTeamCallBack();
                }
            }
        }

        public void SendChangeGarrisonTeamPos(int pos1, int pos2, CallBack back)
        {
            // Sends two garrison positions to swap. Neither value is checked here.
            ErlKVMessage msg = new ErlKVMessage("/game/garrison_port/change_pos");
            msg.AddValue("pos1", new ErlInt(pos1));
            msg.AddValue("pos2", new ErlInt(pos2));
            // m_teamPosCallBack is used only by this request, but a second swap before the first reply
            // still replaces the pending callback.
            m_teamPosCallBack = back;
            this.Access(msg, OnReceiveChangeGarrisonTeamPos, NetDef.SendType.NORMAL);
        }
        CallBack m_teamPosCallBack;
        /// <summary>
        /// Calls m_teamPosCallBack only on a successful state with a non-null reply.
        /// </summary>
        void OnReceiveChangeGarrisonTeamPos(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                return;
            }

            var kv = obj as ErlKVMessage;
            if (kv != null)
            {
                if (m_teamPosCallBack != null)
                {
                    m_teamPosCallBack();
                }
            }
        }

        public void SendGarraySetAutoSupply(int formationID, bool bAuto, CallBack back)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/set_auto_add_soldier");
            // The bool is encoded as an integer: bAuto true sends v=1, false sends v=0.
            msg.AddValue("v", new ErlInt(bAuto ? 1 : 0));
            msg.AddValue("gid", new ErlInt(formationID));
            // Shares m_garrisonTeamCallBack with cancel and repatriate; issuing one while another is pending
            // redirects the earlier reply to this callback.
            m_garrisonTeamCallBack = back;
            this.Access(msg, OnReceiveGarrisonSetAutoSupplyBack, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Success-only handler. It fires the shared m_garrisonTeamCallBack, which may belong to a
        /// later cancel or repatriate call if one was issued in between.
        /// </summary>
        void OnReceiveGarrisonSetAutoSupplyBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                return;
            }

            var kv = obj as ErlKVMessage;
            if (kv != null)
            {
                if (m_garrisonTeamCallBack!=null)
                {
                    m_garrisonTeamCallBack();
                }
            }
        }

        //好友接受了你的信件，让你控制他的１号军团守卫
        public void GarrisonAddFriendArmyListen()
        {
            // Registers a handler for the garrison_add_friend_garray push. The payload is cast
            // straight to ErlArray and passed to FormationManager, and nothing is sent back.
            GlobalNet.addEvent("garrison_add_friend_garray",
                (ErlKVMessage msg) =>
                {
                    ErlArray wMsg = (ErlArray)msg.GetValue("msg");
                    FormationManager.Instance.OnReceiveGarrisonAddFriend(wMsg);
                }, false);
        }

        //移除好友的守卫
        public void GarrisonRemoveFriendArmyListen()
        {
            // Same shape as the add-friend listener, for the garrison_remove_friend_garray push.
            GlobalNet.addEvent("garrison_remove_friend_garray",
                (ErlKVMessage msg) =>
                {
                    ErlArray wMsg = (ErlArray)msg.GetValue("msg");
                    FormationManager.Instance.OnReceiveGarrisonRemoveFriend(wMsg);
                }, false);
        }

        //主动下军团守卫
        public void GarrisonDownArmyListen()
        {
            // Forwards the garrison_down_garray push array to FormationManager.
            GlobalNet.addEvent("garrison_down_garray",
                (ErlKVMessage msg) =>
                {
                    ErlArray wMsg = (ErlArray)msg.GetValue("msg");
                    FormationManager.Instance.OnReceiveGarrisonDownArmyListener(wMsg);
                }, false);
        }

        //军团守卫自动补兵
        public void GarrisonAutoAddSoilder()
        {
            // Shares OnReceiveGarrisonAutoAddSoilder with SetSoldiersOneKey's success path, so
            // pushed and requested refills converge on one update routine.
            GlobalNet.addEvent("garray_auto_add_soldiers",
                (ErlKVMessage msg) =>
                {
                    ErlArray wMsg = (ErlArray)msg.GetValue("msg");
                    FormationManager.Instance.OnReceiveGarrisonAutoAddSoilder(wMsg);
                }, false);
        }

        //宝物，突破等引起当前军团1发生变化
        public void GarrisonChange()
        {
            // Passes the garray_change payload, cast to ErlArray, directly into FormationManager.
            GlobalNet.addEvent("garray_change",
                (ErlKVMessage msg) =>
                {
                    FormationManager.Instance.OnReceiveGarrisonChange((ErlArray)msg.GetValue("msg"));
                }, false);
        }
        #endregion

        #region PVE
        /// <summary>
        /// Assigned by each PveExchangeCardInSameFormation call and read by PveExchangeHandle. If a
        /// second swap is sent before the first reply, both replies run the newer callback.
        /// </summary>
        CallBack pveExchangeCallBack = null;
        public void PveExchangeCardInSameFormation(int pos1, int pos2, CallBack callback)
        {
            // Sends no gid. Only two positions are sent for the PVE formation.
            var msg = new ErlKVMessage("/game/garray_port/exchange_garray_pve_pos");
            msg.AddValue("pos1", new ErlInt(pos1));
            msg.AddValue("pos2", new ErlInt(pos2));
            pveExchangeCallBack = callback;
            Access(msg, PveExchangeHandle,NetDef.SendType.NORMAL);
        }
        /// <summary>
        /// Checks the state first and then the reply text. The callback runs only when both show
        /// success.
        /// </summary>
        void PveExchangeHandle(Connect _connect, object obj, NetDef.ReceiveFunState _fun)
        {
            var kv = obj as ErlKVMessage;
            if (_fun == NetDef.ReceiveFunState.Succeed)
            {
                string result = kv.GetValue("msg").GetValueString();
                if (result.Equals("ok") && pveExchangeCallBack!=null)
                {
                    pveExchangeCallBack();
                }
            }
        }
        /// <summary>
        /// Same single-slot rule as pveExchangeCallBack, for PVE card changes.
        /// </summary>
        CallBack pveChangeCallBack = null;
        public void PveChangeCardInSameFormation(string roleUid, int index, CallBack callback)
        {
            var msg = new ErlKVMessage("/game/garray_port/change_pve_card");
            msg.AddValue("card_uid", new ErlString(roleUid));
            msg.AddValue("index", new ErlInt(index));
            pveChangeCallBack = callback;
            Access(msg, PveChangeHandle,NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// Mirrors PveExchangeHandle: success state, "ok" text and a non-null stored callback are
        /// all required.
        /// </summary>
        void PveChangeHandle(Connect _connect, object obj, NetDef.ReceiveFunState _fun)
        {
            var kv = obj as ErlKVMessage;
            if (_fun == NetDef.ReceiveFunState.Succeed)
            {
                string result = kv.GetValue("msg").GetValueString();
                if (result.Equals("ok") && pveChangeCallBack != null)
                {
                    pveChangeCallBack();
                }
            }
        }
        #endregion

        #region 魔龙
        /// <summary>
        /// Sends the dragon sid together with the target formation gid. The callback runs only when
        /// the reply text is "ok", and the state is not checked.
        /// </summary>
        public void ChangeMagicDragon(int sid, int gid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/change_dragon");
            msg.AddValue("sid", new ErlInt(sid));
            msg.AddValue("gid", new ErlInt(gid));

            this.Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage kv = obj as ErlKVMessage;

                ErlString rec = kv.GetValue("msg") as ErlString;
                string result = rec.GetValueString();

                if (result.Equals("ok"))
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// The PVE variant sends only sid, with no gid, and uses the same "ok"-only callback rule.
        /// </summary>
        public void ChangeMagicDragonPve(int sid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/garray_port/change_pve_dragon");
            msg.AddValue("sid", new ErlInt(sid));

            this.Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage kv = obj as ErlKVMessage;

                ErlString rec = kv.GetValue("msg") as ErlString;
                string result = rec.GetValueString();

                if (result.Equals("ok"))
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }, NetDef.SendType.NORMAL);
        }
        #endregion

        #region 刷新玩家战力
        /// <summary>
        /// The reply handler is empty, so callers get no signal and no local data changes here.
        /// </summary>
        public void RefreshFormationAllFight()
        {
            ErlKVMessage msg = new ErlKVMessage("/game/role/refresh_all_power");
            this.Access(msg, (c, obj, state) =>
            {

            }, NetDef.SendType.NORMAL);
        }
        #endregion

        #region 各项指令

        /// <summary>
        /// Reads the formation index from the sixth element (Value[5]) of the pushed array,
        /// converts its text with StringUtils.ToInt, and updates that FormationDic entry in place
        /// with the whole array. For example, if Value[5] holds "2",
        /// FormationDic[2].UpdateFormationData(rec) is called. A msg that is not an ErlArray is
        /// ignored.
        /// </summary>
        void GarrayStatus()
        {
            GlobalNet.addEvent("garray_status", (msg) =>
            {
                var rec = msg.GetValue("msg") as ErlArray;
                if (rec != null)
                {
                    var index = StringUtils.ToInt(rec.Value[5].GetValueString());
                    FormationManager.Instance.FormationDic[index].UpdateFormationData(rec);
                }
            }, false);
        }
        #endregion
        /// <summary>
        /// 陣型push監聽
        /// </summary>
        public void FormationRegisterPush()
        {

            // Registers only the garray_status listener. The garrison push listeners are
            // registered separately through their own public methods.
            this.GarrayStatus();
        }
    }
}
