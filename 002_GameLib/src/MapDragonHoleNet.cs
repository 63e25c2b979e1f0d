/*
 * Client calls for the dragon cave: an auto-use toggle, a reward claim for a passed floor, and a
 * push subscription for cave pass results. On a non-Succeed state both requests call back with
 * null. On a Succeed reply whose "msg" is missing or of an unexpected type, they skip the
 * callback.
 */
using UnityEngine;
using HonorCore.Net.Erl;
using HonorCore.Net;
using HonorCore.Misc;

namespace GameLib
{
    class MapDragonHoleNet : GameNetBase
    {
        /// <summary>
        /// callBack is invoked without a null check on both paths, so callers must pass one.
        /// </summary>
        public void SetAutoUseCave(string _auto, CallBack<object> callBack)
        {
            var reqeust = new ErlKVMessage("/game/cave/set_auto_use");
            reqeust.AddValue("type", new ErlString(_auto));
            Access(reqeust, (c, obj, state) =>
            {
                var value = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    callBack(null);
                    return;
                }
                var msg = obj as ErlKVMessage;
                if (msg != null && msg.GetValue("msg") is ErlType )
                {
                    var reply = msg.GetValue("msg");
                    callBack(reply);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void GetPassAward(int _floor, CallBack<object> callBack)
        {
            var reqeust = new ErlKVMessage("/game/cave/get_pass_award");
            // The floor goes out as an ErlString, so floor 3 is sent as "3".
            reqeust.AddValue("floor", new ErlString(_floor.ToString()));
            Access(reqeust, (c, obj, state) =>
            {
                var value = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    callBack(null);
                    return;
                }
                var msg = obj as ErlKVMessage;
                if (msg != null && msg.GetValue("msg") is ErlArray)
                {
                    var a = msg.GetValue("msg") as ErlArray;
                    callBack(a);
                }
            }, NetDef.SendType.NORMAL);
        }

        public void MagicDragonHoleAward(CallBack<object> callBack = null)
        {
            GlobalNet.addEvent("cave_pass", (msg) =>
            {
                // The direct cast throws when "msg" holds a value that is not an array. The null
                // check below only covers a missing value.
                var data = (ErlArray)msg.GetValue("msg");
                if (null == data)
                    return;
                // The model is updated before the optional callback runs, so the callback sees the
                // new cave data.
                MagicDragonHoleModel.Inst.ReadDragonHoleErlData(data);
                if (callBack != null)
                {
                    callBack(data);
                }
            }, false);
        }
    }
}
