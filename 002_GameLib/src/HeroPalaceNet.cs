/*
 * Sends hero palace requests to the game server, one ErlKVMessage per action, each built from a
 * route string plus keyed values and sent through Access. Every reply handler returns silently
 * unless the receive state is Succeed, so the callback never runs on a failed request. Replies
 * then take one of two shapes: an ErlArray of resource changes handed to
 * ResourceUtils.RefreshResource, or the string "ok". Group unlocking also appends the new group to
 * HeroPalaceModel, while the other requests change no local palace or group data here.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class HeroPalaceNet : GameNetBase
    {

        //英烈升级
        public void HeroPalaceUpLv(int id, CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/card_hall_port/up_level");
            message.AddValue("hall_type", new ErlInt(id));
            Access(message, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage rec = obj as ErlKVMessage;
                ErlType et = rec.GetValue("msg");
                if (et.GetType() == typeof(ErlArray))
                {
                    var arr = et as ErlArray;
                    ResourceUtils.RefreshResource(arr);
                    if (callback != null)
                    {
                        callback();
                    }
                }
            });
        }
        //英烈上阵驻守
        public void SetHeroPos(int hallPalaceID, string uid, int upPosIndex, long groupID, CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/card_hall_port/change_group_card");
            message.AddValue("hall_type", new ErlInt(hallPalaceID));
            message.AddValue("pos", new ErlInt(upPosIndex));
            message.AddValue("card_id", new ErlString(uid));
            message.AddValue("group_id", new ErlInt((int)groupID));
            Access(message, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage rec = obj as ErlKVMessage;
                ErlType et = rec.GetValue("msg");
                if (et.GetValueString() == "ok")
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }

            });
        }
        //解锁位置
        public void HeroPalaceUnlock(int id, int posIndex, CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/card_hall_port/unlock_pos");
            message.AddValue("hall_type", new ErlInt(id));
            message.AddValue("pos", new ErlInt(posIndex));
            Access(message, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage rec = obj as ErlKVMessage;
                ErlType et = rec.GetValue("msg");
                if (et.GetType() == typeof(ErlArray))
                {
                    var arr = et as ErlArray;
                    ResourceUtils.RefreshResource(arr);
                    if (callback != null)
                    {
                        callback();
                    }
                }
            });
        }
        //解锁组
        public void HeroPalaceGroupUnlock(int id, CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/card_hall_port/unlock_group");
            message.AddValue("group_id", new ErlInt(id));
            Access(message, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage rec = obj as ErlKVMessage;
                ErlType et = rec.GetValue("msg");
                if (et.GetType() == typeof(ErlArray))
                {
                    var arr = et as ErlArray;
                    // The array is read as [resource changes, new group data]. Element 0 refreshes
                    // resources, and element 1 is parsed by ReadGroupData and appended to the
                    // model's group list.
                    var tempArr = arr.Value[0] as ErlArray;
                    ResourceUtils.RefreshResource(tempArr);
                    var mData = arr.Value[1] as ErlArray;
                    HeroPalaceGroupData data = HeroPalaceModel.Instance.ReadGroupData(mData);
                    HeroPalaceModel.Instance.mGroupDatas.Add(data);
                }
                // This sits outside the array check, so the callback runs after any successful
                // reply, even when no group was added.
                if (callback != null)
                {
                    callback();
                }

            });
        }
        //修改名字
        public void HeroPalaceGroupChangeName(int id, string name, CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/card_hall_port/update_group_name");
            message.AddValue("group_id", new ErlInt(id));
            message.AddValue("group_name", new ErlString(name));
            Access(message, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage rec = obj as ErlKVMessage;
                ErlType et = rec.GetValue("msg");
                if (et.GetValueString() == "ok")
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            });
        }
        //一键上阵
        public void HeroPalaceAuto(int palaceID, int groupID, string uids, CallBack<ErlArray> callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/card_hall_port/auto_up");
            message.AddValue("hall_type", new ErlInt(palaceID));
            message.AddValue("group_id", new ErlInt(groupID));
            message.AddValue("card_info", new ErlString(uids));
            Access(message, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage rec = obj as ErlKVMessage;
                ErlType et = rec.GetValue("msg");

                if (et.GetType() == typeof(ErlArray))
                {
                    var arr = et as ErlArray;
                    if (callback != null)
                    {
                        callback(arr);
                    }
                }
            });
        }

        /// <summary>
        /// teamID is sent under the key gid alongside the group id. Success is signalled only by an
        /// "ok" reply.
        /// </summary>
        public void SelectGroup(int groupID, int teamID, CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/garray_port/choose_hall_group");
            message.AddValue("group_id", new ErlInt(groupID));
            message.AddValue("gid", new ErlInt(teamID));
            Access(message, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage rec = obj as ErlKVMessage;
                ErlType et = rec.GetValue("msg");
                if (et.GetValueString() == "ok")
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            });
        }

        /// <summary>
        /// Works like SelectGroup but uses the PVE route and sends no team id.
        /// </summary>
        public void SelectPveGroup(int groupID, CallBack callback)
        {
            ErlKVMessage message = new ErlKVMessage("/game/garray_port/choose_pve_hall_group");
            message.AddValue("group_id", new ErlInt(groupID));
            Access(message, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage rec = obj as ErlKVMessage;
                ErlType et = rec.GetValue("msg");
                if (et.GetValueString() == "ok")
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            });
        }
    }

}
