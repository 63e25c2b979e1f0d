/*
 * Sends equipment requests: compounding by sid, resolving one piece of equipment, feeding
 * equipment to a card for experience, and the one-key automatic feed. Each request passes the
 * reply's "msg" to the caller. Every request goes through Access, and only a Succeed reply reaches
 * the success callback. ResolveEquip alone also reports a failure, through a separate error
 * callback.
 */
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Net;
using UnityEngine;

namespace GameLib
{
    public class EquipmentNet : GameNetBase
    {
        /// <summary>
        /// 请求消耗两个装备和一个灵气石炼化为一个装备。
        /// </summary>
        /// <param name="sid"></param>
        public void CompoundEquipment(string sid, CallBack<object> callback)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/exchange_port/exchange");
            kv.AddValue("sid", new ErlString(sid));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                var erlMessage = obj as ErlKVMessage;

                // A string reply ends handling here, and no callback runs.
                if (erlMessage.GetValue("msg") is ErlString)
                {
                    return;
                }

                // Any other value that is not an array reaches the callback as null because of the
                // as cast.
                var msg = erlMessage.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback.Invoke(msg);
                }
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 请求装备炼化
        /// </summary>
        /// <param name="equipUid"></param>
        /// <param name="callback"></param>
        /// <param name="errorCallBack"></param>
        public void ResolveEquip(string equipUid, CallBack<ErlArray> callback, CallBack errorCallBack)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/equipment/resolve_equip");
            kv.AddValue("uid", new ErlString(equipUid));
            Access(kv, (c, obj, state) =>
            {
                // A failed state is reported through errorCallBack before returning, and the
                // success callback does not run.
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    if (errorCallBack != null)
                    {
                        errorCallBack();
                    }
                    return;
                }
                var erlMessage = obj as ErlKVMessage;
                var msg = erlMessage.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(msg);
                }
            }, NetDef.SendType.Queue);
        }


        /// <summary>
        /// 请求装备经验吞噬
        /// </summary>
        /// <param name="cardUid"></param>
        /// <param name="callback"></param>
        public void StrengthEquip(string cardUid, string equipUids, int number, CallBack<object> callback)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/equipment/up_streng");
            kv.AddValue("card_uid", new ErlString(cardUid));
            // All equipment uids go in one string field; number is sent as a separate integer.
            kv.AddValue ("equipment_uid", new ErlString(equipUids));
            kv.AddValue("number", new ErlInt(number));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                var erlMessage = obj as ErlKVMessage;
                var msg = erlMessage.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    // The callback is typed object but receives the ErlArray, or null when "msg"
                    // is not an array.
                    callback.Invoke(msg);
                }
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 一键自动经验吞噬
        /// </summary>
        /// <param name="cardUid"></param>
        /// <param name="equipinfos"></param>
        /// <param name="callback"></param>
        public void AutoStrengthEquip(string cardUid, string equipinfos, CallBack<object> callback)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/equipment/auto_streng");
            kv.AddValue("card_uid", new ErlString(cardUid));
            // The whole automatic-feed selection is packed into one string field named
            // "up_streng".
            kv.AddValue("up_streng", new ErlString(equipinfos));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                var erlMessage = obj as ErlKVMessage;
                var msg = erlMessage.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback.Invoke(msg);
                }
            }, NetDef.SendType.Queue);
        }
    }
}
