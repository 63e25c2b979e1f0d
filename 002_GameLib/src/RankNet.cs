/*
 * Requests rankings and ranking replays from the server. GetRankListData, SearchSociatyRank and
 * GetDuplicateRank each send their parameters and pass the reply's "msg" array to the callback on
 * success only. GetDuplicateRankReplay instead reads "fight_data" and an "orders" byte buffer from
 * the reply, builds a BattleData, and stores it with the replay flags in SGGame static fields. It
 * then loads the battle page, so the replay starts without any caller callback.
 */
using System.Collections.Generic;
using UnityEngine;

using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.IO;
using HonorFore;
using HonorFore.App;

using BattleSystem;
using HonorFore.Asset;

namespace GameLib
{
    public class RankNet : GameNetBase
    {

        //细类排行
        public void GetRankListData(int _Type, int _StartIndex, int _EndIndex, CallBack<ErlArray> _CallBack)
        {
            ErlKVMessage _Mesage = new ErlKVMessage("/game/rank/get_rank");
            _Mesage.AddValue("type", new ErlInt(_Type));
            _Mesage.AddValue("start_rank", new ErlInt(_StartIndex));
            // The start and end ranks are sent as given, with no range check on this side.
            _Mesage.AddValue("end_rank", new ErlInt(_EndIndex));
            Access(_Mesage, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if(_ReceiveState!= NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage _Kv = _ReturnMessage as ErlKVMessage;
                ErlArray _List = _Kv.GetValue("msg") as ErlArray;
                // Failed replies never reach the callback, just as in the other rank queries.
                if(_CallBack != null)
                {
                    _CallBack(_List);
                }
            }, NetDef.SendType.NoWaiting);
        }

        //搜索公会
        public void SearchSociatyRank(string name, CallBack<ErlArray> callback)
        {
            ErlKVMessage _Mesage = new ErlKVMessage("/game/corps/search_rank");
            // The search text is sent unchanged as an Erlang string.
            _Mesage.AddValue("name", new ErlString(name));
            Access(_Mesage, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if(_ReceiveState!= NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage _Kv = _ReturnMessage as ErlKVMessage;
                ErlArray _List = _Kv.GetValue("msg") as ErlArray;
                if(callback != null)
                {
                    callback(_List);
                }
            }, NetDef.SendType.NoWaiting);
        }

        public void GetDuplicateRank(int sid, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/get_duplicate_rank");
            // The sid is forwarded as the duplicate rank key, and the caller gets back the raw
            // "msg" array.
            msg.AddValue("sid", new ErlInt(sid));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if(_ReceiveState!= NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage _Kv = _ReturnMessage as ErlKVMessage;
                ErlArray _List = _Kv.GetValue("msg") as ErlArray;
                if(callback != null)
                {
                    callback(_List);
                }
            }, NetDef.SendType.NoWaiting);
        }

        public void GetDuplicateRankReplay(int sid, int type)
        {
            // 0代表查看第一名  1代表查看自己
            long levelId = LevelModel.Instance.CurrentLevelItemData.config.id;
            ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/get_duplicate_rank_replay");
            // The request's sid is the current level's config id, cast from long to int.
            msg.AddValue("sid", new ErlInt((int)levelId));
            msg.AddValue("type", new ErlInt(type));
            Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
            {
                if(_ReceiveState!= NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage kv = _ReturnMessage as ErlKVMessage;
                ErlArray msgVal = kv.GetValue("msg") as ErlArray;
                ErlArray fightData = kv.GetValue("fight_data") as ErlArray;
                //解码orders字符串
                ByteBuffer orders = ((ErlByteArray)kv.GetValue("orders")).Value;
                // The buffer starts with a 16-bit count, followed by that many strings that are
                // read in order.
                int count = orders.readShort();
                string[] orderItems = new string[count];
                List<string> debugCmd = new List<string>();
                for(int i = 0; i < count; i++)
                {
                    orderItems[i] = orders.readString();
                    // Each decoded string is collected into debugCmd, the list that is handed to
                    // the battle system.
                    debugCmd.Add(orderItems[i]);
                }

                BattleData data = new BattleData();
                data.Init(fightData);

                // These static fields are set before loading starts, so the battle page reads them
                // as a replay. ReportBattleRet is reset to 0 for this report.
                SGGame._battleData = data;
                SGGame.isBattleReport = true;
                SGGame.ReportBattleRet = 0;
                //启先保存debug命令，在BattleSystem启动的时候再调用BattleDebug命令
                SGGame.battleDebugCmd = debugCmd;
                SGGame.jumpType = NewSpaperType.None;
                // The scene loads synchronously with arguments 0 and PVE, and the battle page
                // opens only in the completion callback of ShowLoading.
                AppMain.Instance.GetManager<StageManager>().currentStage.ShowLoading(()=> {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage);
                }, loadType: ELoadType.Sync, args: new object[] { 0, eSceneType.PVE });
            }, NetDef.SendType.NoWaiting);
        }
    }
}
