// Replacement of the HonorCore network events (outside framework): the keys of the connection's events.
namespace HonorCore.Net
{
    /// <summary>
    /// Event keys. ConnectManager.Instance().gameEvent dispatches Access (a request that shows
    /// the waiting mask was sent), Receive (its reply was handled), ReceiveErrorMsg (an error
    /// reply to show; argument: the error code), CreateConnectFail (a new connection could not
    /// be opened) and OnDisconnected (an open connection was lost). The others are raised by
    /// the game itself.
    /// </summary>
    public enum eNetEvent
    {
        Access,
        Receive,
        ReceiveErrorMsg,
        CreateConnectFail,
        OnDisconnected,
        Connected,
        BeginConnect,
        FinishedConnect,
        NET_RECEIVE,
        OnSDKAccess,
        OnSDKReceive,
        Reconnect,
        ReconnectedSucess,
        eNetAction_Reconnect,
    }
}
