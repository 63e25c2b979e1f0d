/*
 * Sends hero-card requests to the game server: putting equipment on and taking it off, adding
 * experience, activating breakthrough cells and star stages, breaking through, raising stars,
 * upgrading skills and exchange summons. Each method builds an ErlKVMessage for one server path,
 * adds string or int fields, and hands it to the inherited Access with a reply handler and the
 * NORMAL send type. The handlers read the reply's "msg" value and most pass it to the caller's
 * callback as an ErlArray. UPExp also writes a resource count into PlayerModel and raises a global
 * event.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// Holds no state of its own; each method's reply closure captures only the callback it was
    /// given.
    /// </summary>
    public class HeroNet : GameNetBase
    {
        /// <summary>
        /// 装备
        /// </summary>
        public void PutEquipment(string roleUid, string equipUid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/equipment/put_equipment");
            msg.AddValue("card_uid", new ErlString(roleUid));
            msg.AddValue("equipment_uid", new ErlString(equipUid));
            Access(msg, (c, obj, state) =>
            {
                // A reply that is not Succeed ends the handler silently, so the callback never
                // runs and the caller gets no failure signal.
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                if (callback != null)
                {
                    callback();
                }
            },NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 脱装备
        /// </summary>
        public void OffEquipment(string roleUid, int index, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/equipment/off_equipment");
            msg.AddValue("card_uid", new ErlString(roleUid));
            // The slot is identified by an index rather than by an equipment uid, unlike
            // PutEquipment.
            msg.AddValue("index", new ErlInt(index));
            Access(msg, (c, obj, state) =>
            {
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                if (callback != null)
                {
                    callback();
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 武将经验
        /// </summary>
        public void UPExp(string roleUid, int level, CallBack<int> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/card_port/up_exp");
            msg.AddValue("card_uid", new ErlString(roleUid));
            msg.AddValue("uplevel", new ErlInt(level));
            Access(msg, (c, obj, state) =>
            {
                if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                // The reply's "msg" is read as an array of at least two elements. Element 0 is the
                // level handed to the callback, and element 1 is the count written into the
                // Res_HeroCardExpPool resource.
                ErlKVMessage recvMsg = obj as ErlKVMessage;
                ErlArray array = recvMsg.GetValue("msg") as ErlArray;
                long lvl = StringUtils.ToLong(array.Value[0].GetValueString());
                long count = StringUtils.ToLong(array.Value[1].GetValueString());
                // Both values arrive as text and pass through StringUtils.ToLong before the (int)
                // casts. For example, a reply of ["12", "3400"] sets the pool to 3400 and calls
                // back with 12.
                PlayerModel.Inst.SyncCoinCount(ResType.Res_HeroCardExpPool, (int)count);

                // The task refresh event fires before the callback, so its listeners already see
                // the synced pool count.
                AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
                if (callback != null)
                {
                    callback((int)lvl);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 激活武将一个突破格子
        /// </summary>
        public void RiseStageCell(string card_uid, string grid_sid, CallBack<object> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/card_port/active_quality_grid");
            msg.AddValue("card_uid", new ErlString(card_uid));
            msg.AddValue("grid_sid", new ErlString(grid_sid));

            // This handler does not test state. The "msg" value is cast with as, so a payload that
            // is not an array reaches the callback as null.
            Access(msg, (c, obj, state) =>
            {
                ErlKVMessage recvMsg = obj as ErlKVMessage;
                ErlArray value = recvMsg.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(value);
                }

            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 武将突破
        /// </summary>
        public void RiseStage(string card_uid, CallBack<object> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/card_port/up_quality");
            msg.AddValue("card_uid", new ErlString(card_uid));

            Access(msg, (c, obj, state) =>
            {
                ErlKVMessage recvMsg = obj as ErlKVMessage;
                // A string payload ends the handler before the callback, so the caller is not
                // notified of that outcome. An array payload is passed through unparsed.
                if (recvMsg.GetValue("msg") is ErlString)
                {
                    return;
                }

                ErlArray value = recvMsg.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(value);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 激活武将一个星阶
        /// </summary>
        /// <param name="type">类型 1 激活 2洗练</param>
        public void ActionRiseStar(string card_uid, int type, CallBack<object> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/card_port/active_star");
            msg.AddValue("card_uid", new ErlString(card_uid));
            // type is forwarded as given, with no range check here.
            msg.AddValue("type", new ErlInt(type));

            Access(msg, (c, obj, state) =>
            {
                ErlKVMessage recvMsg = obj as ErlKVMessage;
                if (recvMsg.GetValue("msg") is ErlString)
                {
                    return;
                }

                ErlArray value = recvMsg.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(value);
                }
            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 武将升星
        /// </summary>
        public void RiseStar(string card_uid, CallBack<object> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/card_port/up_star");
            msg.AddValue("card_uid", new ErlString(card_uid));

            // Handled the same way as RiseStage: a string payload stops here, and an array goes to
            // the callback.
            Access(msg, (c, obj, state) =>
            {

                ErlKVMessage recvMsg = obj as ErlKVMessage;
                if (recvMsg.GetValue("msg") is ErlString)
                {
                    return;
                }

                ErlArray value = recvMsg.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(value);
                }
            }, NetDef.SendType.NORMAL);
        }


        /// <summary>
        /// 我方武将技能升级
        /// </summary>
        public void SkillUpLevel(string card_uid, int index, CallBack<object> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/card_port/up_skill");
            msg.AddValue("card_uid", new ErlString(card_uid));
            msg.AddValue("index", new ErlInt(index));

            Access(msg, (c, obj, state) =>
            {
                ErlKVMessage recvMsg = obj as ErlKVMessage;
                if (recvMsg.GetValue("msg") is ErlString)
                {
                    return;
                }

                ErlArray value = recvMsg.GetValue("msg") as ErlArray;
                // Unlike the other array handlers, this one also drops a null array, so the
                // callback only ever receives a non-null ErlArray.
                if (value != null && callback != null)
                {
                    callback(value);
                }

            }, NetDef.SendType.NORMAL);
        }

        /// <summary>
        /// 武将的兑换抽卡(抽训)
        /// </summary>
        public void HeroSummon(string sid, CallBack<object> callback)
        {
            // The exchange entry is chosen by sid alone. The reply array goes to the callback
            // without being parsed here.
            ErlKVMessage msg = new ErlKVMessage("/game/exchange_port/exchange");
            msg.AddValue("sid", new ErlString(sid));

            Access(msg, (c, obj, state) =>
            {
                ErlKVMessage recvMsg = obj as ErlKVMessage;

                if (recvMsg.GetValue("msg") is ErlString)
                {
                    return;
                }
                ErlArray value = recvMsg.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(value);
                }

            }, NetDef.SendType.NORMAL);
        }

    }
}
