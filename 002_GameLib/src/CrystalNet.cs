/*
 * Sends the three crystal requests to the game server and turns each reply into CrystalInfo
 * entries, which are handed to CrystalManager. Each crystal list in a reply is an array of [sid,
 * time] pairs. In the award reply, that list is wrapped together with a reward list. A reply that
 * is not successful returns early, so neither the manager nor the caller's callback is touched.
 */
using GameLib;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using System.Collections.Generic;

namespace GameLib
{
    public class CrystalNet : GameNetBase
    {
        public void GetCrystal(CallBack callBack = null)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/dragon_port/get_dragon_crystal");
            this.Access(msg, delegate(Connect connect, object obj, NetDef.ReceiveFunState state)
            {
                // On failure the callback is never invoked, so a caller waiting on it gets no
                // signal.
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                var message = obj as ErlKVMessage;
                ErlArray items = message.GetValue("msg") as ErlArray;
                List<CrystalInfo> crystalList = new List<CrystalInfo>();
                // Each entry is a two-element array. Element 0 is the crystal sid and element 1 is
                // the time stored as Countdown; both arrive as strings and pass through Str2Long.
                // A missing or empty msg still passes an empty list to the manager.
                if (items != null && items.Value.Length > 0)for (int i = 0; i < items.Value.Length; i++){var array = items.Value[i] as ErlArray;crystalList.Add(new CrystalInfo(StringUtils.Str2Long(array.Value[0].GetValueString()), StringUtils.Str2Long(array.Value[1].GetValueString())));}
                CrystalManager.Instance.SetCrystalInfo(crystalList);
                if (callBack != null)
                {
                    callBack();
                }
            }, NetDef.SendType.DiscardPrevious);
        }
        public void SetCrystal(long crystalSid, CallBack callBack = null)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/dragon_port/set_dragon_crystal");
            // The sid goes out as a string value under the key dragon_crystal_sid.
            msg.AddValue("dragon_crystal_sid", new ErlString(crystalSid.ToString()));
            this.Access(msg, delegate(Connect connect, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                var message = obj as ErlKVMessage;
                ErlArray items = message.GetValue("msg") as ErlArray;
                List<CrystalInfo> crystalList = new List<CrystalInfo>();
                // The reply carries the full crystal list, which is parsed exactly as in
                // GetCrystal.
                if (items != null && items.Value.Length > 0)for (int i = 0; i < items.Value.Length; i++){var array = items.Value[i] as ErlArray;crystalList.Add(new CrystalInfo(StringUtils.Str2Long(array.Value[0].GetValueString()), StringUtils.Str2Long(array.Value[1].GetValueString())));}
                CrystalManager.Instance.SetCrystalInfo(crystalList);
                if (callBack != null)
                {
                    callBack();
                }
            }, NetDef.SendType.DiscardPrevious);
        }
        public void GetCrystalAward(long time, CallBack callBack = null)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/dragon_port/get_crystal_award");
            // The window passes the crystal's stored Countdown value here, and it is sent as a
            // string under start_time.
            msg.AddValue("start_time", new ErlString(time.ToString()));
            this.Access(msg, delegate(Connect connect, object obj, NetDef.ReceiveFunState state)
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                var message = obj as ErlKVMessage;
                ErlArray data = message.GetValue("msg") as ErlArray;
                // The callback still runs when the reply has no data; only the crystal and reward
                // handling is skipped.
                if (data != null && data.Value.Length > 0)
                {
                    //水晶更新
                    ErlArray items = data.Value[0] as ErlArray;
                    List<CrystalInfo> crystalList = new List<CrystalInfo>();
                    if (items != null && items.Value.Length > 0)for (int i = 0; i < items.Value.Length; i++){var array = items.Value[i] as ErlArray;crystalList.Add(new CrystalInfo(StringUtils.Str2Long(array.Value[0].GetValueString()), StringUtils.Str2Long(array.Value[1].GetValueString())));}
                    CrystalManager.Instance.SetCrystalInfo(crystalList);
                    //领取
                    items = data.Value[1] as ErlArray;
                    // Resources are refreshed before the award window opens. With no rewards,
                    // neither step happens.
                    if (items != null && items.Value.Length > 0)
                    {
                        ResourceUtils.RefreshResource(items);
                        GetAwardManager.Instance.ShowGetAwardWindow(ResourceUtils.ParseAward(items));
                    }
                }
                if (callBack != null)
                {
                    callBack();
                }
            }, NetDef.SendType.DiscardPrevious);
        }
    }
}
