/*
 * Sends chat requests for loading chat info, sending a message, and reading, adding to and
 * removing from the black list. It also registers handlers for the "chat" and "chat_alone" pushes,
 * which pass their payloads to ChatModel. Each request stores the caller's callback in its own
 * field before calling Access, and the matching reply handler later invokes whatever that field
 * holds. A second request of the same kind made before the first reply therefore replaces the
 * callback that both replies will use. Replies whose state is not Succeed are dropped without a
 * callback.
 */
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Net;

namespace GameLib
{

    public class ChatNet : GameNetBase
    {
        /// <summary>
        /// There is one slot per request kind: 0 for chat info, 1 for sending a message, 2 for
        /// getting the black list, 3 for adding to it and 4 for removing from it.
        /// </summary>
        private HonorCore.Misc.CallBack m_callBack0, m_callBack1, m_callBack2, m_callBack3, m_callBack4;

        public void SendGetChatInfo(HonorCore.Misc.CallBack back)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/chat/get_chat_info");
            m_callBack0 = back;
            Access(kv, OnReceiveAllChatInfo, NetDef.SendType.Queue);
        }

        private void OnReceiveAllChatInfo(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                return;
            }
            ErlKVMessage kv = obj as ErlKVMessage;
            if (kv != null)
            {
                // Only an array payload is passed to ChatModel and triggers the callback; any
                // other reply type is ignored without a callback.
                if (kv.GetValue("msg") is ErlArray)
                {
                    ErlArray ea = kv.GetValue("msg") as ErlArray;
                    ChatModel.Instance.OnReceiveAllChatInfo(ea);
                    if (m_callBack0 != null)
                    {
                        m_callBack0();
                    }
                }
            }
        }

        public void SendChatInfo(int chatChannel, string content, string uid, HonorCore.Misc.CallBack back)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/chat");
            kv.AddValue("channel", new ErlInt(chatChannel));
            kv.AddValue("str", new ErlString(content));
            // The uid is sent with the channel and the text. The handler reads nothing from the
            // reply, so the callback learns only that the send succeeded.
            kv.AddValue("uid", new ErlString(uid));
            m_callBack1 = back;
            Access(kv, OnReceiveSendChatInfo, NetDef.SendType.Queue);
        }

        private void OnReceiveSendChatInfo(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                return;
            }
            ErlKVMessage kv = obj as ErlKVMessage;
            if (kv != null)
            {
                // The callback runs for any successful key/value reply, and its content is not
                // read.
                if (m_callBack1 != null)
                {
                    m_callBack1();
                }
            }
        }

        public void ChatLimitListner()
        {
            GlobalNet.addEvent("chat_alone", (ErlKVMessage msg) =>
            {
                // The "chat_alone" push is expected to carry a single byte; a value of any other
                // type becomes null and is skipped.
                ErlByte obj = msg.GetValue("msg") as ErlByte;

                if (obj == null)
                    return;

                ChatModel.Instance.OnReceiveChatLimit(obj);
            });
        }

        public void ChatInfoListner()
        {
            GlobalNet.addEvent("chat", (ErlKVMessage msg) =>
            {
                // Chat from other players arrives as an array; any other payload is skipped.
                ErlArray obj = msg.GetValue("msg") as ErlArray;

                if (obj == null)
                    return;
                
                ChatModel.Instance.OnReceiveOthersChatData(obj);
            });
        }

        public void SendGetBlackList(HonorCore.Misc.CallBack back)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/chat/get_chat_blanck");
            m_callBack2 = back;
            Access(kv, OnReceiveGetBlackList, NetDef.SendType.Queue);
        }

        private void OnReceiveGetBlackList(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                return;
            }
            ErlKVMessage kv = obj as ErlKVMessage;
            if (kv != null)
            {
                // As with chat info, the callback fires only when the black list comes back as an
                // array.
                if (kv.GetValue("msg") is ErlArray)
                {
                    ErlArray ea = kv.GetValue("msg") as ErlArray;
                    ChatModel.Instance.OnReceiveBlackList(ea);
                    if (m_callBack2 != null)
                    {
                        m_callBack2();
                    }
                }
            }
        }

        public void SendBlackList_Add(string roleUid, HonorCore.Misc.CallBack back)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/chat/add_chat_blanck");
            kv.AddValue("uid", new ErlString(roleUid));
            // Adding and removing use separate slots, 3 and 4, so one add and one remove can be
            // pending at once without replacing each other's callback.
            m_callBack3 = back;
            Access(kv, OnReceiveBlackList_Add, NetDef.SendType.Queue);
        }

        private void OnReceiveBlackList_Add(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                return;
            }
            ErlKVMessage kv = obj as ErlKVMessage;
            if (kv != null)
            {
                // This handler does not touch ChatModel; success alone triggers the stored
                // callback.
                if (m_callBack3 != null)
                {
                    m_callBack3();
                }
            }
        }

        public void SendBlackList_Remove(string roleUid, HonorCore.Misc.CallBack back)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/chat/delete_chat_blanck");
            kv.AddValue("uid", new ErlString(roleUid));
            m_callBack4 = back;
            Access(kv, OnReceiveBlackList_Remove, NetDef.SendType.Queue);
        }

        private void OnReceiveBlackList_Remove(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                return;
            }
            ErlKVMessage kv = obj as ErlKVMessage;
            if (kv != null)
            {
                if (m_callBack4 != null)
                {
                    m_callBack4();
                }
            }
        }
    }
}
