/*
 * Sends dragon level, skill, star, unlock, debris change and crest requests to the server as
 * queued key-value messages, and reads the replies into the shared MagicDragonModel singleton.
 * Each reply holds its payload under "msg" as an array. The first element carries resource
 * changes, which are applied through ResourceUtils.RefreshResource before anything else, and the
 * second carries the request's own result. Callers get the parsed result through an optional
 * callback. Some replies also dispatch global events so that task and property listeners update.
 */
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore;
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    public class MagicDragonNet : GameNetBase
    {

        /// <summary>
        /// Sends the dragon id and type as strings. On a zero state, the second reply element is
        /// parsed as a long and passed to the callback; any other state ends the handler with no
        /// callback.
        /// </summary>
        public void SendMagicDragonUpLevel(long sid, int type, CallBack<long> callBack = null)
        {
            var kvPage = new ErlKVMessage("/game/dragon_port/up_exp");
            kvPage.AddValue("dragon_uid", new ErlString(sid.ToString()));
            kvPage.AddValue("type", new ErlString(type.ToString()));
            Access(kvPage, delegate (Connect connect, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage msg = obj as ErlKVMessage;
                if (state != 0)
                {
                    return;
                }
                ErlType erlType = msg.GetValue("msg");
                ErlArray array = erlType as ErlArray;
                ResourceUtils.RefreshResource(array.Value[0] as ErlArray);

                long result = StringUtils.Str2Long(array.Value[1].GetValueString());




                if (callBack != null)
                {
                    callBack.Invoke(result);
                }
            }, NetDef.SendType.Queue);
        }

        public void SendMagicDragonUpSkillLevel(long DragonSid, long skillIndex, int type, CallBack<ErlArray> callBack = null)
        {

            var kvPage = new ErlKVMessage("/game/dragon_port/skill_up");
            kvPage.AddValue("dragon_uid", new ErlString(DragonSid.ToString()));
            kvPage.AddValue("skill_index", new ErlString(skillIndex.ToString()));
            kvPage.AddValue("type", new ErlString(type.ToString()));
            Access(kvPage, delegate (Connect connect, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage msg = obj as ErlKVMessage;
                if (state != 0)
                {
                    return;
                }
                ErlType erlType = msg.GetValue("msg");
                ErlArray array = erlType as ErlArray;

                ResourceUtils.RefreshResource(array.Value[0] as ErlArray);

                // The second element is itself an array and goes to the callback unparsed.
                array = array.Value[1] as ErlArray;

                if (callBack != null)
                {
                    callBack.Invoke(array);
                }
            }, NetDef.SendType.Queue);
        }

        public void SendMagicDragonUpStar(long DragonSid, CallBack<int> callBack = null)
        {
            var kvPage = new ErlKVMessage("/game/dragon_port/up_star");
            kvPage.AddValue("dragon_uid", new ErlString(DragonSid.ToString()));
            Access(kvPage, delegate (Connect connect, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage msg = obj as ErlKVMessage;
                if (state != 0)
                {
                    return;
                }
                ErlType erlType = msg.GetValue("msg");
                ErlArray array = erlType as ErlArray;
                ResourceUtils.RefreshResource(array.Value[0] as ErlArray);

                // The star result is read as an int. After the callback runs, the task model
                // refresh event fires for task listeners.
                int result = StringUtils.Str2Int(array.Value[1].GetValueString());

                if (callBack != null)
                {
                    callBack.Invoke(result);
                }

                AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            }, NetDef.SendType.Queue);
        }

        public void SendChange(long wanSid, int num, long debris_uid, CallBack callBack)
        {
            var kvPage = new ErlKVMessage("/game/dragon_port/debris_change");
            kvPage.AddValue("debris_uid", new ErlString(debris_uid.ToString()));
            // Props are packed as "id,count": wanSid 1001 and num 3 give "1001,3".
            kvPage.AddValue("props", new ErlString(wanSid + "," + num));
            Access(kvPage, delegate (Connect connect, object obj, NetDef.ReceiveFunState state)
            {
                if (state != 0)
                {
                    return;
                }
                var msg = obj as ErlKVMessage;
                var erlType = msg.GetValue("msg");
                var array = erlType as ErlArray;
                // Both reply elements are resource arrays, so each one is applied in turn.
                ResourceUtils.RefreshResource(array.Value[0] as ErlArray);
                ResourceUtils.RefreshResource(array.Value[1] as ErlArray);

                callBack?.Invoke();
            }, NetDef.SendType.Queue);
        }


        /// <summary>
        /// Expects datas[0] to be the array of dragon entries and datas[1] the free crest count.
        /// Each entry becomes a MagicDragonData added to the model, and then a single OnUpdateProp
        /// event for the MagicDragon type announces the change.
        /// </summary>
        public void ReadMagicDragonData(ErlArray datas)
        {
            ErlArray dragonData = datas.Value[0] as ErlArray;

            MagicDragonModel.Instance.mFreeCrestCount = StringUtils.ToInt(datas.Value[1].GetValueString());

            for (int i = 0; i < dragonData.Value.Length; i++)
            {
                MagicDragonData magicData = new MagicDragonData(dragonData.Value[i] as ErlArray);
                MagicDragonModel.Instance.AddMagicDragonData(magicData);
            }

            Main.Inst.GlobalEvent.DispatchEvent(eName.OnUpdateProp, RoleData.PropModelType.MagicDragon);
        }

        public void SendOpenLockMagicDragion(long id, CallBack<MagicDragonData> call)
        {
            ErlKVMessage EM = new ErlKVMessage("/game/dragon_port/deblocking_dragon");
            EM.AddValue("dragon_uid", new ErlString(id.ToString()));
            Access(EM, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage msg = obj as ErlKVMessage;
                ReadOpenLockMagicDragion(msg, call);
            }, NetDef.SendType.Queue);
        }


        /// <summary>
        /// The second reply element is the unlocked dragon. It is built into MagicDragonData and
        /// added to the model, the task and property events fire, and then the callback receives
        /// the same object.
        /// </summary>
        private void ReadOpenLockMagicDragion(ErlKVMessage msg, CallBack<MagicDragonData> call)
        {
            ErlArray msgData = msg.GetValue("msg") as ErlArray;
            ErlArray resources = msgData.Value[0] as ErlArray;
            ResourceUtils.RefreshResource(resources);
            ErlArray enhance = msgData.Value[1] as ErlArray;
            MagicDragonData magicData = new MagicDragonData(enhance);
            MagicDragonModel.Instance.AddMagicDragonData(magicData);

            AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnUpdateProp, RoleData.PropModelType.MagicDragon);

            if (call != null)
            {
                call.Invoke(magicData);
            }
        }



        /// <summary>
        /// Parses one crest entry: element 0 is its index and element 1 a list of attribute ids.
        /// For example, [2, [11, 12]] becomes index 2 with ids 11 and 12.
        /// </summary>
        private MagicDragonCrestData ReadCrestAttribute(ErlArray nowCrestData)
        {
            long index = StringUtils.Str2Long(nowCrestData.Value[0].GetValueString());

            ErlList nowCrestAttData = nowCrestData.Value[1] as ErlList;
            List<long> attIdList = new List<long>();
            for (int j = 0; j < nowCrestAttData.Value.Length; j++)
            {
                long attId = StringUtils.Str2Long(nowCrestAttData.Value[j].GetValueString());
                attIdList.Add(attId);
            }
            return new MagicDragonCrestData(index, attIdList);

        }

        public void SendCrest(string id, string choose, string locks, CallBack call)
        {
            ErlKVMessage EM = new ErlKVMessage("/game/dragon_port/reform_badge");
            EM.AddValue("dragon_uid", new ErlString(id));
            EM.AddValue("choose", new ErlString(choose));

            // The locks key is added only for a non-empty string; otherwise the message carries
            // only the dragon id and choose.
            if (!string.IsNullOrEmpty(locks))
                EM.AddValue("locks", new ErlString(locks));


            Access(EM, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage msg = obj as ErlKVMessage;
                ErlArray msgD = msg.GetValue("msg") as ErlArray;
                ErlArray resources = msgD.Value[0] as ErlArray;
                ResourceUtils.RefreshResource(resources);
                //记录批量洗练属性信息 排在属性的第二个
                ErlArray newAttribute = msgD.Value[1] as ErlArray;

                // Each entry of the second reply element is parsed by ReadCrestAttribute, keeping
                // the server's order.
                List<MagicDragonCrestData> newAttributeList = new List<MagicDragonCrestData>();
                for (int i = 0; i < newAttribute.Value.Length; i++)
                {
                    MagicDragonCrestData nowAttData = ReadCrestAttribute(newAttribute.Value[i] as ErlArray);
                    newAttributeList.Add(nowAttData);
                }

                // Replaces the list on whichever dragon the model currently reports as current, so
                // that dragon must stay selected until this reply arrives.
                MagicDragonModel.Instance.GetCurDragonData().newAttributeList = newAttributeList;
                //免费次数加1
                MagicDragonModel.Instance.mFreeCrestCount = MagicDragonModel.Instance.mFreeCrestCount + 1;
                if (call != null)
                {
                    call.Invoke();
                }

            }, NetDef.SendType.Queue);


        }

        public void SendSureCrest(string sid, string choose, CallBack call)
        {
            ErlKVMessage EM = new ErlKVMessage("/game/dragon_port/replace");
            EM.AddValue("dragon_uid", new ErlString(sid));
            EM.AddValue("choose", new ErlString(choose));

            // The reply contents are never read. The callback runs on every reply and is called
            // directly, so a non-null one must be passed.
            Access(EM, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage msg = obj as ErlKVMessage;
                call.Invoke();

            }, NetDef.SendType.Queue);
        }
    }

}
