/*
 * Connects the client's activity features to the game server in two ways. The first way handles
 * server pushes: RegistActivityBroadcast registers handlers by event name on GlobalNet, and each
 * handler takes the "msg" ErlArray from the push and passes it to a model singleton (ActivityModel
 * or LimitTimeGiftModel). The second way is requests: each request method builds an ErlKVMessage
 * from a route path and optional keyed values, sends it through the inherited Access, and on
 * success casts the reply and takes its "msg" array. That array either fills a model (SignInModel,
 * GrowUpFundsModel) or goes to the caller's callback. On a non-Succeed state, every request except
 * PalaceTreasureDraw returns without calling its callback, so callers get no signal that the
 * request failed.
 */
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using System;

namespace GameLib
{
    /// <summary>
    /// Holds no state of its own; every request goes through Access, which the class inherits
    /// rather than defines, and every push handler goes through GlobalNet.
    /// </summary>
    public class ActivityNet:GameNetBase
    {
        /// <summary>
        /// No push handler below is active until this runs; it registers the four events one after
        /// another.
        /// </summary>
        public void RegistActivityBroadcast()
        {
            BroadcastAddActivity();
            BroadcastDeleteActivity();
            BroadcastActivityScoreUpdate();
            BroadcastActiveCashAward();
        }
        public void BroadcastAddActivity()
        {
            // The handler stays registered after this method returns and runs each time the server
            // sends "send_active".
            GlobalNet.addEvent("send_active", delegate(ErlKVMessage _msg){            
            ErlArray data = _msg.GetValue("msg") as ErlArray;
                // JudgeActivity sorts the pushed activity into a code: 0 adds it and 2 modifies an
                // existing one. Any other value, for example 1, leaves ActivityModel untouched.
                var type = ActivityModel.Inst.JudgeActivity(data);
                if (type == 0)
                {
                    ActivityModel.Inst.AddActivity(data);
                }
                else if(type == 2)
                {
                    ActivityModel.Inst.ModifyActivity(data);
                }
            },false);
        }

        public void BroadcastDeleteActivity()
        {
            // The "active_delete" payload is a list of activity ids, so a single push can remove
            // several activities.
            GlobalNet.addEvent("active_delete", delegate (ErlKVMessage _msg)
            {
                ErlArray data = _msg.GetValue("msg") as ErlArray;
                for (int i = 0, max = data.Value.Length; i < max; i++)
                {
                    // Each element is read as a string and turned into an int by Str2Int before it
                    // goes to DeletActivity. For example, the elements "101" and "205" delete
                    // activities 101 and 205 in that order.
                    ActivityModel.Inst.DeletActivity(StringUtils.Str2Int(data.Value[i].GetValueString()));
                }
            }, false);

        }

        public void BroadcastActiveCashAward()
        {
            // This push is passed to the limited-time gift model as a successful purchase, not to
            // ActivityModel.
            GlobalNet.addEvent("active_cash_award", delegate(ErlKVMessage _msg)
            {
                ErlKVMessage kv = _msg;
                ErlArray data = kv.GetValue("msg") as ErlArray;
                LimitTimeGiftModel.Instance.OnBuyItemSucceed(data);
            }, false);
        }

        public void BroadcastActivityScoreUpdate()
        {
            GlobalNet.addEvent("active_score_award", delegate (ErlKVMessage _msg)
            {
                ErlArray data = _msg.GetValue("msg") as ErlArray;
                // Score pushes go straight to ActivityModel; this handler does not inspect the
                // array at all.
                ActivityModel.Inst.ActivitySocreUpdate(data);
            }, false);

        }
        /// <summary>
        /// 获取7日签到信息
        /// </summary>
        public void GetSignInInfo(CallBack callBack)
        {
            // Fetches the sign-in state and stores it in SignInModel; the callback takes no
            // arguments, so callers read the result from the model.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/sign_in/get_info");
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed) {
                    return;
                }
                // The reply object is cast to ErlKVMessage only after the Succeed check, so a
                // failed request is never read as a message.
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;
                // The list is cleared before ParseData so that it holds only this reply's entries;
                // without the clear, each fetch would add to the entries from the previous one.
                SignInModel.Instance.SignInDataList.Clear();
                SignInModel.Instance.ParseData(msg);

                // The callback runs after the model has been refilled, so code inside it already
                // sees the new sign-in data.
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        /// <summary>
        /// 签到
        /// </summary>
        public void SignInIn(CallBack<ErlArray> callBack)
        {
            // Unlike GetSignInInfo, this request does not touch SignInModel; the raw reply array
            // goes to the caller.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/sign_in/sign_in");
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed) {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack!=null) {
                    callBack(msg);
                }
            });
        }

        /// <summary>
        /// 获取成长基金
        /// </summary>
        public void GetFundsInfo(CallBack callBack)
        {
            // Follows the same clear-then-parse order as GetSignInInfo, but stores the result in
            // GrowUpFundsModel.GrowUpFundDataList.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/funds/get");
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed) {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;
                GrowUpFundsModel.Instance.GrowUpFundDataList.Clear();
                GrowUpFundsModel.Instance.ParseData(msg);

                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        /// <summary>
        /// 购买成长基金
        /// </summary>
        public void BuyFunds(CallBack callBack)
        {
            // The callback takes no arguments. Updated fund entries reach GrowUpFundsModel only
            // through GetFundsInfo, which is the only method here that calls its ParseData.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/funds/buy");
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed) {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null) {
                    callBack();
                }
            });
        }

        /// <summary>
        /// 领取成长基金
        /// </summary>
        public void GetFunds(int sid,CallBack callBack)
        {
            // Claims the fund reward with the given sid. The sid is sent as an ErlInt under the
            // key "sid", and the callback reports success only.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/funds/funds_award");
            lKVMessage.AddValue("sid", new ErlInt(sid));
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed) {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        /// <summary>
        /// 客户端获取活动数据
        /// </summary>
        public void GetShortActivityInfo(CallBack<ErlArray> callBack)
        {
            // Asks for the short activity list and hands the raw array to the caller.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/active_port/get_short_actives");
            Access(lKVMessage, delegate (Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(msg);
                }
            }, NetDef.SendType.NORMAL );
        }


        /// <summary>
        /// 通过活动模块获取活动数据
        /// </summary>
        /// <param name="scriptName">活动脚本文件名</param>
        /// <param name="callBack">回调函数</param>
        public void GetActivityInfoByMod(string scriptName,CallBack<ErlArray> callBack)
        {
            // The script name is sent as an ErlString under the key "mod", so the server chooses
            // the activity by module rather than by id.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/active_port/get_active_by_mod");
            lKVMessage.AddValue("mod", new ErlString(scriptName));
            Access(lKVMessage, delegate (Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(msg);
                }
            });
        }

        /// <summary>
        /// 根据活动的sid获取活动数据
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="callBack"></param>
        public void GetActivityInfoBySID(string sid, CallBack<ErlArray> callBack)
        {
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/active_port/get_active_by_sid");
            // Here sid is sent as an ErlString, while GetFunds, ExchangeThing and Get send their
            // sid as an ErlInt; callers pass a string for this reason.
            lKVMessage.AddValue("sid", new ErlString(sid));
            Access(lKVMessage, delegate (Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(msg);
                }
            });
        }

        //呼喊黑暗勇士
        public void CallDarkSoulArmy(string sociatyUid, int pos, CallBack<long, long> onComplete)
        {
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/corps/start_dark_army");
            lKVMessage.AddValue("corps_uid", new ErlString(sociatyUid));
            // The int position is sent as text, so pos 3 goes out as "3" under the key
            // "point_uid".
            lKVMessage.AddValue("point_uid", new ErlString(pos.ToString()));
            Access(lKVMessage, delegate (Connect c, Object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)obj;
                ErlArray data = kv_msg.GetValue("msg") as ErlArray;
                if(onComplete != null)
                {
                    // The reply must hold at least two elements; elements 0 and 1 are parsed as
                    // longs and passed to onComplete in that order. For example, a reply of
                    // ["1500","30"] becomes onComplete(1500, 30).
                    onComplete(StringUtils.Str2Long(data.Value[0].GetValueString()), StringUtils.Str2Long(data.Value[1].GetValueString()));
                }
            });
        }

        //获取公会的伤害排行
        public void GetDarkSoulRankData(string sociatyUid, CallBack<ErlArray> onComplete)
        {
            // Requests the guild damage ranking for the given corps uid and passes the raw array
            // to the caller; this code does not parse it.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/corps/get_dark_army_rank");
            lKVMessage.AddValue("corps_uid", new ErlString(sociatyUid));
            Access(lKVMessage, delegate (Connect c, Object obj, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)obj;
                ErlArray data = kv_msg.GetValue("msg") as ErlArray;
                if(onComplete != null)
                {
                    onComplete(data);
                }
            });
        }

        //玩家被邪神杀死时，调用的函数
        public void NotifyDarkSoulArmyRunAway(string sociatyUid, CallBack onComplete)
        {
                // Tells the server the dark army encounter is over for this corps. The reply body
                // is never read, and onComplete only reports success.
                ErlKVMessage lKVMessage = new ErlKVMessage("/game/corps/over_dark_army");
                lKVMessage.AddValue("corps_uid", new ErlString(sociatyUid));
                Access(lKVMessage, delegate(Connect c, Object obj, NetDef.ReceiveFunState state){
                    if(state != NetDef.ReceiveFunState.Succeed)
                    {
                        return;
                    }
                    if(onComplete != null)
                    {
                        onComplete();
                    }
                });
        }

        /// <summary>
        /// 领取礼包
        /// </summary>
        /// <param name="code">礼包码</param>
        public void GetGiftPack(string code, CallBack<ErlArray> callBack)
        {
            // Sends the gift code as an ErlString under the key "code". The reply array,
            // presumably holding the rewards, goes to the caller unparsed.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/role_gift_port/code_exchange_gift");
            lKVMessage.AddValue("code", new ErlString(code));
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(msg);
                }
            });
        }

        /// <summary>
        /// 兑换物品
        /// </summary>
        /// <param name="sid">兑换物品的sid</param>
        /// <param name="number">兑换物品的数量</param>
        /// <param name="index">兑换物品的序号</param>
        public void ExchangeThing(int active_sid, int sid, int number, int index, CallBack<ErlArray> callBack)
        {
            // Sends four ints: the activity id, the sid of the item to exchange, the number of
            // items and the item's index. The raw reply goes to the caller.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/active_port/exchange");
            lKVMessage.AddValue("active_sid", new ErlInt(active_sid));
            lKVMessage.AddValue("sid", new ErlInt(sid));
            lKVMessage.AddValue("number", new ErlInt(number));
            lKVMessage.AddValue("index", new ErlInt(index));
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(msg);
                }
            });
        }

        public void Get(int active_sid, int sid, int index, CallBack<ErlArray> callBack)
        {
            // Uses the same keys as ExchangeThing except "number", on the "get" route of the
            // activity port.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/active_port/get");
            lKVMessage.AddValue("active_sid", new ErlInt(active_sid));
            lKVMessage.AddValue("sid", new ErlInt(sid));
            lKVMessage.AddValue("index", new ErlInt(index));
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(msg);
                }
            });
        }

        public void GetPvePortInfo(CallBack<ErlArray> callBack)
        {
            // Sends no parameters and passes the raw "info" reply to the caller.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/getpve_port/info");
            Access(lKVMessage, delegate (Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(msg);
                }
            });
        }

        public void GetPvePortGetPve(int sid, int type, CallBack<ErlArray> callBack)
        {
            // Sends the sid and type as ErlInts; the reply goes to the caller unparsed.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/getpve_port/get_pve");
            lKVMessage.AddValue("sid", new ErlInt(sid));
            lKVMessage.AddValue("type", new ErlInt(type));
            Access(lKVMessage, delegate (Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed) {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null) {
                    callBack(msg);
                }
            });
        }

        public void PalaceTreasureDraw(int _ActivitySID, int _Times, CallBack<bool, ErlArray> callBack)
        {
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/active_port/seek_precious");
            lKVMessage.AddValue("active_sid", new ErlInt(_ActivitySID));
            lKVMessage.AddValue("times", new ErlInt(_Times));
            // Of all the requests here, this is the only one that reports failure: a non-Succeed
            // state calls callBack(false, null), and success calls callBack(true, msg). Callers
            // must check the bool before they use the array.
            Access(lKVMessage, delegate (Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    if (callBack != null)
                    {
                        callBack(false, null);
                    }
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(true, msg);
                }
            });
        }

        //宝藏物品兑换--购买
        public void PalaceTreasureExchageBuy(int _ActivitySID, int _BuyCount, CallBack<ErlArray> callBack)
        {
            // Sends the count under the key "num", not "number" as ExchangeThing does.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/active_port/buy_seek_token");
            lKVMessage.AddValue("active_sid", new ErlInt(_ActivitySID));
            lKVMessage.AddValue("num", new ErlInt(_BuyCount));
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null) {
                    callBack(msg);
                }
            });
        }

        //宝藏物品兑换--兑换
        public void PalaceTreasureIntegralBuy(int _ActivitySID, int _ItemSID, int _BuyCount, CallBack<ErlArray> callBack)
        {
            // Sends the item's sid and the count under the key "num" to the score shop route.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/active_port/score_shop");
            lKVMessage.AddValue("active_sid", new ErlInt(_ActivitySID));
            lKVMessage.AddValue("sid", new ErlInt(_ItemSID));
            lKVMessage.AddValue("num", new ErlInt(_BuyCount));
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null) {
                    callBack(msg);
                }
            });
        }

        /// <summary>
        /// 获取宝藏积分商店数据
        /// </summary>
        /// <param name="_ActivitySID"></param>
        /// <param name="callBack"></param>
        public void GetPalaceTreasureIntegralShopData(int _ActivitySID, CallBack<ErlArray> callBack)
        {
            // Uses the same route as GetActivityEctraInfo but sends only "active_sid", with no
            // "type" key.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/active_port/get_active_extra");
            lKVMessage.AddValue("active_sid", new ErlInt(_ActivitySID));
           
            Access(lKVMessage, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(msg); 
                }
            });
        }
        //获取活动领奖记录:6-4:竞技场英雄杀手活动
        public void GetActivityEctraInfo(int _activeSid, int _type, long _info, CallBack<ErlArray> callBack)
        {
            // Shares its route with GetPalaceTreasureIntegralShopData; the "type" value tells the
            // two kinds of query apart.
            ErlKVMessage lKVMessage = new ErlKVMessage("/game/active_port/get_active_extra");
            lKVMessage.AddValue("active_sid", new ErlInt(_activeSid));
            lKVMessage.AddValue("type", new ErlInt(_type));
            // Only type 1 sends _info, as the decimal string of the long under the key
            // "monster_uid". For example, _info 9876543210 is sent as "9876543210". For any other
            // type, _info is ignored and only "active_sid" and "type" are sent.
            if (_type == 1)
            {
                lKVMessage.AddValue("monster_uid", new ErlString(_info.ToString()));
            }

            Access(lKVMessage, delegate (Connect connect, object kvmsg, NetDef.ReceiveFunState state) {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv_msg = (ErlKVMessage)kvmsg;
                ErlArray msg = kv_msg.GetValue("msg") as ErlArray;

                if (callBack != null)
                {
                    callBack(msg);
                }
            });
        }
    }
}
