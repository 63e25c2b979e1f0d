// Replacement of the HonorCore Erlang connection (outside framework): a TCP connection carrying ErlKVMessage frames.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using HonorCore.Net.Erl;
using HonorCore.Time;

namespace HonorCore.Net
{
    /// <summary>
    /// A TCP connection that carries ErlFrame frames. Opening and reading run on background
    /// threads; what they find (opened, failed, a frame, closed) is queued on ConnectManager
    /// and handled on the main thread by ConnectManager.Update. Sending writes at once from
    /// the calling thread.
    /// </summary>
    public partial class ErlConnect : Connect
    {
        /// <summary>How long opening may take.</summary>
        public const int ConnectTimeoutMs = 10000;

        private readonly object _sendLock = new object();
        private TcpClient _client;
        private NetworkStream _stream;
        private volatile bool _open;
        private volatile bool _closed;

        public ErlConnect(string host, int port) : base(host, port)
        {
        }

        public override bool Active
        {
            get { return _open && !_closed; }
        }

        /// <summary>
        /// Starts opening. Exactly one of the calls is queued for the main thread: onOpen once
        /// connected, onFail when it can't be (not after Close). onLost is queued when an open
        /// connection is lost; onFrame for each frame that comes in.
        /// </summary>
        internal void Open(Action onOpen, Action onFail, Action<string, int, ErlKVMessage> onFrame, Action onLost)
        {
            ConnectManager manager = ConnectManager.Instance();
            Task.Run(async () =>
            {
                TcpClient client = new TcpClient();
                client.NoDelay = true;
                try
                {
                    using (CancellationTokenSource cts = new CancellationTokenSource(ConnectTimeoutMs))
                    {
                        await client.ConnectAsync(host, port, cts.Token).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    client.Dispose();
                    if (!_closed)
                    {
                        Log.Warning("Connect to " + host + ":" + port + " failed: " + e.Message);
                        manager.Post(onFail);
                    }
                    return;
                }
                if (_closed)
                {
                    client.Dispose();
                    return;
                }
                _client = client;
                _stream = client.GetStream();
                _open = true;
                ActiveTime = TimeKit.CurrentTimeMillis();
                manager.Post(onOpen);
                Thread reader = new Thread(() => ReadLoop(manager, onFrame, onLost));
                reader.IsBackground = true;
                reader.Name = "ErlConnect " + host + ":" + port;
                reader.Start();
            });
        }

        private void ReadLoop(ConnectManager manager, Action<string, int, ErlKVMessage> onFrame, Action onLost)
        {
            try
            {
                while (!_closed)
                {
                    string kind;
                    int id;
                    ErlKVMessage message;
                    if (!ErlFrame.Read(_stream, out kind, out id, out message))
                    {
                        break;
                    }
                    ActiveTime = TimeKit.CurrentTimeMillis();
                    manager.Post(() => onFrame(kind, id, message));
                }
            }
            catch (Exception e)
            {
                if (!_closed)
                {
                    Log.Warning("Connection " + host + ":" + port + " lost: " + e.Message);
                }
            }
            bool wasOpen = !_closed;
            Shut();
            if (wasOpen)
            {
                manager.Post(onLost);
            }
        }

        /// <summary>Sends one frame; false (and the connection closes) when it can't be written.</summary>
        internal bool Send(string kind, int id, ErlKVMessage message)
        {
            if (!Active)
            {
                return false;
            }
            try
            {
                byte[] frame = ErlFrame.Encode(kind, id, message);
                lock (_sendLock)
                {
                    _stream.Write(frame, 0, frame.Length);
                }
                ActiveTime = TimeKit.CurrentTimeMillis();
                return true;
            }
            catch (Exception e)
            {
                Log.Warning("Sending to " + host + ":" + port + " failed: " + e.Message);
                // The socket is shut; the reading thread then reports the loss.
                ShutSocket();
                return false;
            }
        }

        /// <summary>
        /// True while the connection is open and the server has not closed it (checked without
        /// reading, so frames on the way are not disturbed).
        /// </summary>
        internal bool Poll()
        {
            if (!Active)
            {
                return false;
            }
            try
            {
                Socket socket = _client.Client;
                bool closedByPeer = socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0;
                return socket.Connected && !closedByPeer;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void Close()
        {
            Shut();
        }

        private void Shut()
        {
            _closed = true;
            ShutSocket();
        }

        private void ShutSocket()
        {
            _open = false;
            try
            {
                if (_client != null)
                {
                    _client.Close();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
