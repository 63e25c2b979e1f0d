/*
 * Sends soldier up-star, awaken and swap requests to the game server as key-value messages keyed
 * by the hero UID. Each request goes through Access with a reply handler that returns silently on
 * any state other than success, so callbacks run only for a successful reply. Each reply carries a
 * msg array whose element 1 holds resource changes, applied through ResourceUtils before the
 * callback receives the status code.
 */
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;
namespace GameLib{
	
	/// <summary>
    /// 网络连接类
    /// </summary>
    class SoldierNet : GameNetBase
    {
        /// <summary>
        /// 战士升星
        /// </summary>
        /// <param name="heroUid">猎手UID</param>
        /// <param name="callBack">回调方法</param>
        public void SendSoldierUpStar(string heroUid,CallBack<int> callBack = null) {
            ErlKVMessage msg = new ErlKVMessage("/game/soldiers/levelup");
            msg.AddValue("uid", new HonorCore.Net.Erl.ErlString(heroUid));
            Access(msg, (connect, obj, state) => {
                if(state != NetDef.ReceiveFunState.Succeed) {
                    return;
                }
                ErlKVMessage rMsg = obj as ErlKVMessage;
                ErlType rt = rMsg.GetValue("msg");
                ErlArray rObj = rt as ErlArray;
                // Element 0 of the reply array is the status code sent as a string.
                int ret = StringUtils.Str2Int(rObj.Value[0].GetValueString());//返回状态码

                ResourceUtils.RefreshResource(rObj.Value[1] as ErlArray);
                
                // The callback is optional here and defaults to null, so resources are still
                // refreshed when none is given.
                if(callBack != null) {
                    callBack(ret);
                }
            });
        }
        /// <summary>
        /// 战士觉醒
        /// </summary>
        /// <param name="heroUid">猎手UID</param>
        /// <param name="index">觉醒顺位</param>
        /// <param name="callBack">回调方法</param>
        public void SendSoldierAwaken(string heroUid,int index, HonorCore.Misc.CallBack<int,int> callBack) {
            ErlKVMessage msg = new ErlKVMessage("/game/soldiers/awaken");
            msg.AddValue("uid", new HonorCore.Net.Erl.ErlString(heroUid));
            // The index travels as an Erlang integer next to the UID, naming which awakening
            // position is requested.
            msg.AddValue("index", new ErlInt(index));
            Access(msg, (connect, obj, state) => {
                if(state != NetDef.ReceiveFunState.Succeed) {
                    return;
                }
                ErlKVMessage rMsg = obj as ErlKVMessage;
                ErlType rt = rMsg.GetValue("msg");
                ErlArray rObj = rt as ErlArray;

                // Resources are refreshed before element 0 is unpacked; in this reply, element 0
                // is itself an array holding the status code and the resulting soldier sid.
                ResourceUtils.RefreshResource(rObj.Value[1] as ErlArray);

                rObj = rObj.Value[0] as ErlArray;
                int ret = StringUtils.Str2Int(rObj.Value[0].GetValueString()); //返回状态码
                int sid = StringUtils.Str2Int(rObj.Value[1].GetValueString()); //佣兵SID
                

                if(callBack != null) {
                    callBack(ret,sid);
                }
            });
        }
        /// <summary>
        /// 佣兵替换
        /// </summary>
        /// <param name="heroUid">猎手UID</param>
        /// <param name="index">替换顺位</param>
        /// <param name="callBack">回调方法</param>
        public void SendSoldierChange(string heroUid, int index, CallBack<int> callBack) {
            ErlKVMessage msg = new ErlKVMessage("/game/soldiers/change");
            msg.AddValue("uid", new HonorCore.Net.Erl.ErlString(heroUid));
            // Same request shape as awaken, but the reply's element 0 is a plain status code
            // rather than a nested array.
            msg.AddValue("index", new ErlInt(index));
            Access(msg, (connect, obj, state) => {
                if(state != NetDef.ReceiveFunState.Succeed) {
                    return;
                }
                ErlKVMessage rMsg = obj as ErlKVMessage;
                ErlType rt = rMsg.GetValue("msg");
                ErlArray rObj = rt as ErlArray;
                int ret = StringUtils.Str2Int(rObj.Value[0].GetValueString()); //返回状态码

                ResourceUtils.RefreshResource(rObj.Value[1] as ErlArray);
                if(callBack != null) {
                    callBack(ret);
                }
            });
        }
    }
}
