// Replacement of the HonorCore connection base (outside framework): one connection to a server.
namespace HonorCore.Net
{
    /// <summary>
    /// One connection to a server at host:port. Active while it is open; ActiveTime is when
    /// data last went out or came in (TimeKit.CurrentTimeMillis).
    /// </summary>
    public abstract partial class Connect
    {
        public readonly string host;
        public readonly int port;

        protected Connect(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public abstract bool Active { get; }

        public long ActiveTime { get; protected set; }

        /// <summary>Closes the connection (no OnDisconnected event for a close asked for).</summary>
        public abstract void Close();
    }
}
