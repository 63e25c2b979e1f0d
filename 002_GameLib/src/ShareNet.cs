/*
 * Sends the share request to the server and turns the award array in a successful reply into
 * AwardData through PlayerModel.ParseAward before handing it to the caller.
 */
using HonorCore.Net.Erl;
using HonorCore.Net;
using HonorCore.Misc;
using System.Collections.Generic;

namespace GameLib
{
    public class ShareNet : GameNetBase
    {
        /// <summary>
        /// Only the latest callback is kept, so if SetShareInfo is called again before a reply
        /// arrives, every later reply goes to the newer callback.
        /// </summary>
        private CallBack<List<AwardData>> m_callBack;
        public void SetShareInfo(CallBack<List<AwardData>> back)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/share_port/share");
            m_callBack = back;
            Access(msg, OnReceiveShareInfo);
        }
        private void OnReceiveShareInfo(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != HonorCore.Net.NetDef.ReceiveFunState.Succeed)
            {
                return;
            }
            ErlKVMessage _rec = obj as ErlKVMessage;
            if (_rec != null)
            {
                ErlArray arr = _rec.GetValue("msg") as ErlArray;
                if (m_callBack != null)
                {
                    m_callBack(PlayerModel.Inst.ParseAward(arr, 2));
                }
            }
        }
    }
}
