// Replacement of the HonorCore connect manager (outside framework): the connections, their events and the main-thread dispatch.
using System;
using System.Collections.Concurrent;
using HonorCore.Enent;

namespace HonorCore.Net
{
    /// <summary>
    /// Holds the connection factory and the network events (gameEvent, keyed by eNetEvent).
    /// Everything the connections' background threads find is queued here and handled by
    /// Update, which the app calls once a frame on the main thread: so connect callbacks,
    /// replies, pushes and events all run on the main thread.
    /// </summary>
    public partial class ConnectManager
    {
        private static ConnectManager _instance;

        private readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();

        public readonly EventListeners gameEvent = new EventListeners();

        public readonly ConnectFactory factory = new ConnectFactory();

        public static ConnectManager Instance()
        {
            if (_instance == null)
            {
                _instance = new ConnectManager();
            }
            return _instance;
        }

        /// <summary>Starts from no connections and no queued work (the events' listeners stay).</summary>
        public void Init()
        {
            factory.DisposeAllConnects();
            Action dropped;
            while (_posted.TryDequeue(out dropped))
            {
            }
        }

        /// <summary>Queues work for the main thread (any thread may call it).</summary>
        internal void Post(Action action)
        {
            if (action != null)
            {
                _posted.Enqueue(action);
            }
        }

        /// <summary>
        /// Handles, on the calling (main) thread, everything the connections queued: opened or
        /// failed connections, replies, pushes and losses, in the order they came. Call it once
        /// a frame. A handler that throws does not stop the others; the first exception is thrown
        /// again at the end.
        /// </summary>
        public void Update()
        {
            Exception first = null;
            int count = _posted.Count;
            for (int i = 0; i < count; i++)
            {
                Action action;
                if (!_posted.TryDequeue(out action))
                {
                    break;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error("ConnectManager: " + e);
                    if (first == null)
                    {
                        first = e;
                    }
                }
            }
            if (first != null)
            {
                throw new InvalidOperationException("A network handler failed: " + first.Message, first);
            }
        }
    }
}
