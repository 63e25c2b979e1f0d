// Replacement of the HonorCore network definitions (outside framework): receive states and send types.
namespace HonorCore.Net
{
    /// <summary>
    /// Definitions shared by the connection, the data access queue and the callers' requests.
    /// </summary>
    public static partial class NetDef
    {
        /// <summary>
        /// State handed to a request's callback.
        /// </summary>
        public enum ReceiveFunState
        {
            /// <summary>The server answered with success.</summary>
            Succeed = 0,
            /// <summary>The server answered with an error; the reply's "msg" holds the error code.</summary>
            Error = 1,
        }

        /// <summary>
        /// How a request is sent.
        /// </summary>
        public enum SendType
        {
            /// <summary>Sent at once; the Access and Receive events drive the waiting mask.</summary>
            NORMAL = 0,
            /// <summary>Queued: sent when the previous queued request has been answered.</summary>
            Queue = 1,
            /// <summary>Sent at once, without the Access and Receive events.</summary>
            NoWaiting = 2,
            /// <summary>Sent at once; an earlier unanswered request with the same path loses its callback.</summary>
            DiscardPrevious = 3,
        }
    }
}
