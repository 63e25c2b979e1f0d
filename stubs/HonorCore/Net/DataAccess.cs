// Replacement of the HonorCore data access (outside framework): sends requests, matches replies to them, hands on pushes.
using System;
using System.Collections.Generic;
using HonorCore.Net.Erl;

namespace HonorCore.Net
{
    /// <summary>
    /// Sends ErlKVMessage requests on the factory's current connection and calls each request's
    /// callback with its reply (matched by the request's number), on the main thread. A request
    /// made while no connection is open waits; OnReAccess sends the waiting ones (and those sent
    /// on a lost connection) on a new connection. Messages the server pushes go to defaultHandle.
    /// SendType: NORMAL, Queue and DiscardPrevious dispatch eNetEvent.Access on
    /// ConnectManager's gameEvent when made and eNetEvent.Receive once answered; NoWaiting
    /// dispatches neither. Queue requests go one at a time. DiscardPrevious drops the callback of
    /// an earlier unanswered request of the same path. After an error reply's callback, if the
    /// reply's IsErrorTips is still set, eNetEvent.ReceiveErrorMsg is dispatched with the error
    /// code (the reply's "msg" text).
    /// </summary>
    public partial class DataAccess
    {
        private sealed class Request
        {
            public int id;
            public ErlKVMessage message;
            public ReceiveFun callBack;
            public NetDef.SendType type;
            public ErlConnect target;
            public Connect sentOn;
            public bool discarded;
        }

        private static DataAccess _instance;

        private readonly List<Request> _pending = new List<Request>();
        private readonly Queue<Request> _queue = new Queue<Request>();
        private Request _queueInFlight;
        private int _nextId;

        /// <summary>Gets the server's pushes (state Succeed, the message's Cmd names the push).</summary>
        public ReceiveFun defaultHandle;

        public static DataAccess getInstance()
        {
            if (_instance == null)
            {
                _instance = new DataAccess();
            }
            return _instance;
        }

        /// <summary>
        /// Sends a request on the connection (when it is null or not open: on the factory's
        /// current connection, or, when none is open, on the next one given to OnReAccess); the
        /// callback gets its reply.
        /// </summary>
        public void access(Connect connect, ErlKVMessage message, ReceiveFun callBack, NetDef.SendType type = NetDef.SendType.NORMAL)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            _nextId = _nextId == int.MaxValue ? 1 : _nextId + 1;
            Request request = new Request { id = _nextId, message = message, callBack = callBack, type = type };
            if (type == NetDef.SendType.DiscardPrevious)
            {
                for (int i = 0; i < _pending.Count; i++)
                {
                    if (_pending[i].message.Cmd == message.Cmd)
                    {
                        _pending[i].discarded = true;
                    }
                }
            }
            if (type != NetDef.SendType.NoWaiting)
            {
                ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.Access, message);
            }
            ErlConnect target = connect as ErlConnect;
            if (target == null || !target.Active)
            {
                target = ConnectManager.Instance().factory.Current();
            }
            request.target = target;
            if (type == NetDef.SendType.Queue && _queueInFlight != null)
            {
                _queue.Enqueue(request);
                return;
            }
            if (type == NetDef.SendType.Queue)
            {
                _queueInFlight = request;
            }
            _pending.Add(request);
            Send(request, target);
        }

        private static void Send(Request request, ErlConnect connect)
        {
            if (connect != null && connect.Send(ErlFrame.Request, request.id, request.message))
            {
                request.sentOn = connect;
            }
        }

        /// <summary>
        /// Sends, on the given (new) connection, every unanswered request that was not sent on
        /// it, oldest first.
        /// </summary>
        public void OnReAccess(ErlConnect connect)
        {
            if (connect == null)
            {
                return;
            }
            Request[] pending = _pending.ToArray();
            for (int i = 0; i < pending.Length; i++)
            {
                if (pending[i].sentOn != connect)
                {
                    Send(pending[i], connect);
                }
            }
        }

        /// <summary>Forgets every unanswered and queued request.</summary>
        public void clear()
        {
            _pending.Clear();
            _queue.Clear();
            _queueInFlight = null;
        }

        /// <summary>A frame from a connection (main thread).</summary>
        internal void OnFrame(Connect connect, string kind, int id, ErlKVMessage message)
        {
            if (!ConnectManager.Instance().factory.connectArray.Contains(connect))
            {
                // The connection was closed meanwhile: its messages are not for the game now.
                return;
            }
            if (kind == ErlFrame.Push)
            {
                if (defaultHandle != null)
                {
                    defaultHandle(connect, message, NetDef.ReceiveFunState.Succeed);
                }
                return;
            }
            if (kind != ErlFrame.Ok && kind != ErlFrame.Error)
            {
                Log.Warning("DataAccess: unexpected frame " + kind + " " + message.Cmd);
                return;
            }
            Request request = null;
            for (int i = 0; i < _pending.Count; i++)
            {
                if (_pending[i].id == id)
                {
                    request = _pending[i];
                    _pending.RemoveAt(i);
                    break;
                }
            }
            if (request == null)
            {
                Log.Warning("DataAccess: reply " + id + " (" + message.Cmd + ") matches no request");
                return;
            }
            try
            {
                NetDef.ReceiveFunState state = kind == ErlFrame.Ok ? NetDef.ReceiveFunState.Succeed : NetDef.ReceiveFunState.Error;
                if (!request.discarded && request.callBack != null)
                {
                    request.callBack(connect, message, state);
                }
                if (state == NetDef.ReceiveFunState.Error && message.IsErrorTips)
                {
                    ErlType code = message.GetValue("msg");
                    ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.ReceiveErrorMsg, code == null ? string.Empty : code.GetValueString());
                }
            }
            finally
            {
                if (request.type != NetDef.SendType.NoWaiting)
                {
                    ConnectManager.Instance().gameEvent.DispatchEvent(eNetEvent.Receive, message);
                }
                if (request == _queueInFlight)
                {
                    _queueInFlight = null;
                    if (_queue.Count > 0)
                    {
                        Request next = _queue.Dequeue();
                        _queueInFlight = next;
                        _pending.Add(next);
                        ErlConnect target = next.target != null && next.target.Active ? next.target : ConnectManager.Instance().factory.Current();
                        Send(next, target);
                    }
                }
            }
        }
    }
}
