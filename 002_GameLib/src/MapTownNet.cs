/*
 * Handles world-map town traffic with push handlers and requests. Three push handlers decode array
 * payloads by position: town ownership and experience go to MapTownModel, and city fight state
 * goes to the player's guild data in SociatySystemModel. The requests fetch state events, event
 * red dots and town states, or send donations and upgrades. Each request is a key/value message
 * sent through Access, and its callback runs only on a Succeed reply. GetMapTownsState builds its
 * id list with TownsSidLsitToStr and sends nothing when that list is empty.
 */
using System.Collections.Generic;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Net;

namespace GameLib
{
    public class MapTownNet : GameNetBase
    {
        // 世界地图城池推送
        public void MapCityChangeListen() 
        {
            GlobalNet.addEvent("town_owner", (ErlKVMessage msg) =>
            {
                // Because this is an explicit cast rather than as, only a null value takes the
                // early return below.
                ErlArray arr = (ErlArray)msg.GetValue("msg");
                if (arr == null)
                    return;

                // The payload is positional: 0 is the state id, 1 the city id, 2 the owner, 3 the
                // race, 5 the icon id, and 4 an array passed to MapTownModel without parsing.
                long stateID = StringUtils.Str2Long(arr.Value[0].GetValueString());
                long cityID = StringUtils.Str2Long(arr.Value[1].GetValueString());
                string owner = arr.Value[2].GetValueString();
                int race = StringUtils.Str2Int(arr.Value[3].GetValueString());
                // Index 5 becomes the IconInfo, and index 4 is passed on as an array, or as null
                // if it is not one.
                IconInfo iconInfo = new IconInfo(StringUtils.Str2Long(arr.Value[5].GetValueString()));
                MapTownModel.Instance.OnCityChange(stateID, cityID, owner, race, iconInfo, arr.Value[4] as ErlArray);
            });
        }

        // 城池被攻防状态变化推送
        public void MapCityStateChangeListen()
        {
            GlobalNet.addEvent("corps_fight", (ErlKVMessage msg) =>
            {
                ErlArray arr = (ErlArray)msg.GetValue("msg");
                if (arr == null) return;

                // The positions are 0 for the city id, 1 for the fight state id, 2 for the type
                // and 3 for the result.
                long mapCityId = StringUtils.Str2Long(arr.Value[0].GetValueString());
                long fightStateId = StringUtils.Str2Long(arr.Value[1].GetValueString());
                int type = StringUtils.Str2Int(arr.Value[2].GetValueString());
                int result = StringUtils.Str2Int(arr.Value[3].GetValueString());

                // Type 0 takes the city off the guild's fighting list; any other type, not just 1,
                // adds it with the result.
                if (type == 0)
                {
                    SociatySystemModel.Inst.MySociatyData.RemoveFightingCityData(mapCityId);
                }
                else
                {
                    SociatySystemModel.Inst.MySociatyData.AddFightingCityData(mapCityId, result);
                }
            });
        }

        // 城池经验变动推送
        public void MapCityExpChangeListen()
        {
            GlobalNet.addEvent("town_exp", (ErlKVMessage msg) =>
            {
               
                ErlArray arr = (ErlArray)msg.GetValue("msg");
                if (arr == null)
                    return;

                // Positions 0 and 1 hold the city id and its experience value, which MapTownModel
                // receives as they are.
                long cityID = StringUtils.Str2Long(arr.Value[0].GetValueString());
                int exp = StringUtils.Str2Int(arr.Value[1].GetValueString());
                MapTownModel.Instance.OnCityExpChange(cityID,exp);
            });
        }

        /// <summary>
        ///  获取州事件描述接口
        /// </summary>
		/// <param name="_StateID">_StateID 州id</param>
		/// <param name="_AskType">_AskType 请求类型 1、当前事件描述  2、最新一定数目事件描述</param>
        /// <param name="_CallBack"> 回调 以ErlArray 的 object 回调出去</param>
        public void GetStateEvents(int _StateID, int _AskType, CallBack<ErlArray> _CallBack)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/town_port/get_events");
            // The state id goes out as "asid" and the request type as "type"; the reply array, or
            // null, is passed to the callback untouched.
            kv.AddValue("asid", new ErlInt(_StateID));
            kv.AddValue("type", new ErlInt(_AskType));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMessage = obj as ErlKVMessage;
                ErlArray msg = erlMessage.GetValue("msg") as ErlArray;

                if (_CallBack != null)
                {
                    _CallBack(msg);
                }
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 获取地图上是否有事件推送
        /// </summary>
        /// <param name="_StateID">_StateID 州id</param>
        /// <param name="_CallBack"> bool 州是否有奖励; bool 州是否有建设事件</param>
        public void GetEventRed(int _StateID, CallBack<bool, bool> _CallBack)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/town_port/get_event_red");
            kv.AddValue("asid", new ErlInt(_StateID));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMessage = obj as ErlKVMessage;
                ErlArray msg = erlMessage.GetValue("msg") as ErlArray;
                // Each flag is true only when its text parses to exactly 1. For example, a reply
                // of [1, 0] gives (true, false), and a 2 counts as false.
                bool haveRewared = StringUtils.Str2Int(msg.Value[0].GetValueString()) == 1;
                bool haveProcess = StringUtils.Str2Int(msg.Value[1].GetValueString()) == 1;

                if (_CallBack != null)
                {
                    _CallBack(haveRewared, haveProcess);
                }
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        ///  捐献接口
        /// </summary>
		/// <param name="townSid"></param>
		/// <param name="donateSid"></param>
        /// <param name="_CallBack"> object中可能为(erlint/ErlArray)捐献等级提升 或 捐献接口</param>
        public void MaprTownDonate(long townSid, long donateSid, CallBack<object> _CallBack)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/town_port/contribute");
            // Both sids are narrowed to int, so only values within the int range arrive unchanged.
            kv.AddValue("tsid", new ErlInt((int)townSid));
            kv.AddValue("csid", new ErlInt((int)donateSid));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMessage = obj as ErlKVMessage;
                // An ErlInt or an ErlArray may come back; the value is passed on as it is.
                var msg = erlMessage.GetValue("msg");
                if (_CallBack != null)
                {
                    _CallBack(msg);
                }
            }, NetDef.SendType.Queue);
        }

        public void MapTownUpgrade(long tsid, string costRes, CallBack onComplete)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/town_port/up_town_level");
            // The tsid is narrowed to int in the same way, and costRes is sent as one string under
            // "consume". The caller learns only that the upgrade succeeded.
            kv.AddValue("tsid", new ErlInt((int)tsid));
            kv.AddValue("consume", new ErlString(costRes));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMessage = obj as ErlKVMessage;
                ErlArray msg = erlMessage.GetValue("msg") as ErlArray;

                if (onComplete != null)
                {
                    onComplete();
                }
            }, NetDef.SendType.Queue);
        }

        /// <summary>
        /// 请求地图城镇状态
        /// </summary>
        /// <param name="towns"></param>
        /// <param name="_CallBack"></param>
        public void GetMapTownsState<T>(List<T> towns, CallBack<object> _CallBack) where T : MiniMapTownData
        {
            // An empty list gives an empty string, so no request is sent and the callback never
            // runs.
            string townsSidStr = TownsSidLsitToStr(towns);
            if (string.IsNullOrEmpty(townsSidStr))
            {
                return;
            }
            ErlKVMessage kv = new ErlKVMessage("/game/point_port/get_town_state");
            kv.AddValue("town_sid", new ErlString(townsSidStr));
            Access(kv, (c, obj, state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMessage = obj as ErlKVMessage;
                var msg = erlMessage.GetValue("msg") as ErlArray;
                if (_CallBack != null)
                {
                    // The callback receives the ErlArray typed as object, or null when "msg" is
                    // not an array.
                    _CallBack(msg);
                }
            }, NetDef.SendType.Queue);
        }

        public string TownsSidLsitToStr<T>(List<T> towns) where T : MiniMapTownData
        {
            string str = "";
            // Each sid is followed by a comma, including the last one. For example, sids 3 and 7
            // give "3,7,", and an empty list gives "".
            for (int i = 0; i < towns.Count; ++i)
            {
                str += towns[i].SID.ToString() + ",";
            }
            return str;
        }
    }
}
