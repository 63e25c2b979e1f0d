/*
 * Sends the worship execute and get-info requests and passes their replies on. Each request stores
 * its callback in a field, so a second call before the reply arrives replaces the first callback.
 * Get-info replies update WorshipModel before the callback runs, so the callback sees fresh data.
 * A reply without an ErlArray under "msg" invokes nothing.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class WorshipNet : GameNetBase
    {
        private CallBack m_GetInfoCallback;
        private CallBack<ErlArray> m_ExecuteCallback;

        public void SendWorshipExecute(int type, CallBack<ErlArray> back)
        {
            ErlKVMessage message = new ErlKVMessage("/game/fete/execute");
            // The caller's type is sent under the "id" key.
            message.AddValue("id", new ErlInt(type));

            m_ExecuteCallback = back;
            Access(message, OnWorshipExecuteCallBack, NetDef.SendType.NoWaiting);
        }

        public void OnWorshipExecuteCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            ErlKVMessage kvMsg = obj as ErlKVMessage;
            if (kvMsg != null && kvMsg.GetValue("msg") is ErlArray)
            {
                ErlArray array = kvMsg.GetValue("msg") as ErlArray;
                if (m_ExecuteCallback != null) 
                {
                    // The callback is kept after use, so a later reply without a new request still
                    // reaches it.
                    m_ExecuteCallback(array);
                }
            }
        }

        //拿服务器数据
        public void SendWorshipGetInfo(CallBack back)
        {
            ErlKVMessage message = new ErlKVMessage("/game/fete/get_info");
            m_GetInfoCallback = back;
            Access(message, OnWorshipGetInfoCallBack, NetDef.SendType.NoWaiting);
        }

        public void OnWorshipGetInfoCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            ErlKVMessage kvMsg = obj as ErlKVMessage;
            if (kvMsg != null && kvMsg.GetValue("msg") is ErlArray)
            {
                ErlArray array = kvMsg.GetValue("msg") as ErlArray;
                WorshipModel.Instance.UpdateInfo(array);
                if (m_GetInfoCallback != null)
                {
                    m_GetInfoCallback();
                }
            }
        }
    }
}
