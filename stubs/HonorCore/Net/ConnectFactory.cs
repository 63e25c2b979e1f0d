// Replacement of the HonorCore connection factory (outside framework): opens, finds and closes connections.
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net.Erl;

namespace HonorCore.Net
{
    /// <summary>
    /// Opens connections (ErlConnect) and keeps the open ones in connectArray. The first open
    /// connection carries the requests of DataAccess.
    /// </summary>
    public partial class ConnectFactory
    {
        public readonly List<Connect> connectArray = new List<Connect>();

        private readonly List<ErlConnect> _opening = new List<ErlConnect>();

        /// <summary>
        /// Opens a connection to ip:port. Once open it joins connectArray and the callback runs
        /// (on the main thread); when it can't be opened, CreateConnectFail is dispatched on
        /// ConnectManager's gameEvent instead.
        /// </summary>
        public void NewConnect(string ip, int port, CallBack callBack)
        {
            ErlConnect connect = new ErlConnect(ip, port);
            _opening.Add(connect);
            connect.Open(
                () =>
                {
                    if (!_opening.Remove(connect))
                    {
                        connect.Close();
                        return;
                    }
                    connectArray.Add(connect);
                    if (callBack != null)
                    {
                        callBack();
                    }
                },
                () =>
                {
                    if (_opening.Remove(connect))
                    {
                        ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.CreateConnectFail);
                    }
                },
                (kind, id, message) => DataAccess.getInstance().OnFrame(connect, kind, id, message),
                () => Lost(connect));
        }

        /// <summary>The open connection to ip:port, or null.</summary>
        public Connect GetConnect(string ip, int port)
        {
            for (int i = 0; i < connectArray.Count; i++)
            {
                if (connectArray[i].host == ip && connectArray[i].port == port)
                {
                    return connectArray[i];
                }
            }
            return null;
        }

        /// <summary>The connection that carries requests (the first open one), or null.</summary>
        internal ErlConnect Current()
        {
            for (int i = 0; i < connectArray.Count; i++)
            {
                ErlConnect connect = connectArray[i] as ErlConnect;
                if (connect != null && connect.Active)
                {
                    return connect;
                }
            }
            return null;
        }

        /// <summary>Closes every connection, open or still opening (their callbacks are not run).</summary>
        public void DisposeAllConnects()
        {
            for (int i = 0; i < _opening.Count; i++)
            {
                _opening[i].Close();
            }
            _opening.Clear();
            Connect[] all = connectArray.ToArray();
            connectArray.Clear();
            for (int i = 0; i < all.Length; i++)
            {
                all[i].Close();
            }
        }

        /// <summary>
        /// Checks every open connection now: one the server has closed is dropped and
        /// OnDisconnected is dispatched at once.
        /// </summary>
        public void Ping()
        {
            Connect[] all = connectArray.ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                ErlConnect connect = all[i] as ErlConnect;
                if (connect != null && !connect.Poll())
                {
                    connect.Close();
                    Lost(connect);
                }
            }
        }

        /// <summary>An open connection was lost: it leaves connectArray and OnDisconnected is dispatched (once).</summary>
        private void Lost(Connect connect)
        {
            if (!connectArray.Remove(connect))
            {
                return;
            }
            ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.OnDisconnected, connect);
        }
    }
}
