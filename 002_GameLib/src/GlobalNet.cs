/*
 * Dispatches every received network message first as a global NET_RECEIVE event, then to the
 * callbacks registered for its command in one static table. init must run to install onReceive as
 * the default handler.
 */
using System.Collections.Generic;
using HonorFore.App;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib
{
    public class GlobalNet
    {
        /// <summary>
        /// Keyed by message command. A callback added twice sits in the list twice and runs twice.
        /// </summary>
        static Dictionary<string, List<CallBack<ErlKVMessage>>> mHandlerDic = new Dictionary<string, List<CallBack<ErlKVMessage>>>();

        public GlobalNet()
        {

        }

        private static void onReceive(Connect c, object obj, HonorCore.Net.NetDef.ReceiveFunState state)
        {
            // The received object must be an ErlKVMessage, or the cast throws.
            ErlKVMessage msg = (ErlKVMessage)obj;

            //全局消息监听
            AppMain.Instance.GlobalEvent.DispatchEvent(eNetEvent.NET_RECEIVE, msg);

            List<CallBack<ErlKVMessage>> funs = null;
           
            if (mHandlerDic.TryGetValue(msg.Cmd, out funs))
            {
                // Handlers run in the order they were added.
                for (int i = 0; i < funs.Count; i++)
                {
                    funs[i](msg);
                }
            }
        }

        public static void addEvent(string cmd, CallBack<ErlKVMessage> callback, bool once = false)
        {
            if (!mHandlerDic.ContainsKey(cmd))
                mHandlerDic[cmd] = new List<CallBack<ErlKVMessage>>();
            mHandlerDic[cmd].Add(callback);
        }

        public static void removeEvent(string cmd)
        {
            mHandlerDic.Remove(cmd);
        }

        /// <summary>
        /// Removes only the first matching callback and keeps the list even when it is empty, so
        /// hasEvent(cmd) stays true. removeEvent(cmd) drops the whole entry.
        /// </summary>
        public static void removeEvent(string cmd, CallBack<ErlKVMessage> callback)
        {
            if (mHandlerDic.ContainsKey(cmd))
            mHandlerDic[cmd].Remove(callback);
        }
        public static bool hasEvent(string cmd)
        {
            return mHandlerDic.ContainsKey(cmd);
        }

        public static bool hasEvent(string cmd, CallBack<ErlKVMessage> callback)
        {
            if (!mHandlerDic.ContainsKey(cmd))
            return false;
            return mHandlerDic[cmd].Contains(callback);
        }

        public static void init()
        {
            DataAccess.getInstance().defaultHandle = onReceive;
        }

        public static void clear()
        {
            mHandlerDic.Clear();
        }
    }
}
