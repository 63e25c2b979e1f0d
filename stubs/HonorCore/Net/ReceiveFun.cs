// Replacement of the HonorCore receive callback (outside framework): what a request's reply or a push is handed to.
namespace HonorCore.Net
{
    /// <summary>
    /// Called on the main thread with the connection, the message (an ErlKVMessage) and the
    /// state (Succeed for a success reply or a push, Error for an error reply).
    /// </summary>
    public delegate void ReceiveFun(Connect connect, object message, NetDef.ReceiveFunState state);
}
