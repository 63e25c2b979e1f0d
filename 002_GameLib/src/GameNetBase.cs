using System;
using System.Collections.Generic;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// Base of the *Net request classes. getNet&lt;T&gt;() gives the one instance of each; Access
    /// sends a request over the game server connection and hands the reply to the callback. The static flags hold the connection state the login, reconnect
    /// and tip views share.
    /// </summary>
    public class GameNetBase
    {
        /// <summary>The login reply gave a user id.</summary>
        public static bool isUidOk;
        /// <summary>Connected and logged in to the game server.</summary>
        public static bool isCounectEd;
        /// <summary>A reconnect is running.</summary>
        public static bool isReCounecting;
        /// <summary>The player has logged in during this session.</summary>
        public static bool isLogin;
        /// <summary>Network test switch: replies are dropped.</summary>
        public static bool isDropRecv;
        /// <summary>Network test switch: requests are not sent.</summary>
        public static bool isDropSend;

        private static Dictionary<Type, GameNetBase> netDic = new Dictionary<Type, GameNetBase>();

        public static T getNet<T>() where T : GameNetBase, new()
        {
            GameNetBase net;
            if (!netDic.TryGetValue(typeof(T), out net))
            {
                net = new T();
                netDic[typeof(T)] = net;
            }
            return (T)net;
        }

        /// <summary>
        /// Forgets every *Net instance (with the callbacks they hold) on logout.
        /// </summary>
        public static void Dispose()
        {
            netDic.Clear();
        }

        /// <summary>
        /// Sends the request on the game server connection. The callback gets the reply message
        /// (its "msg" value is the answer, or the error code string when the state is not
        /// Succeed).
        /// </summary>
        protected void Access(ErlKVMessage message, ReceiveFun callback, NetDef.SendType sendType = NetDef.SendType.NORMAL)
        {
            if (isDropSend)
            {
                return;
            }
            DataAccess.getInstance().access(message, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (isDropRecv || callback == null)
                {
                    return;
                }
                callback(c, obj, state);
            }, sendType);
        }
    }
}
