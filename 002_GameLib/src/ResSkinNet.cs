/*
 * Sends skin requests to the game server to read skin info for a type, unlock a skin, or set the
 * active skin. Each method builds a key/value message for its route and sends it through the
 * inherited Access call. The reply handler runs the caller's callback only when the reply state is
 * Succeed. On any other state the callback is never invoked, so callers get no failure signal.
 */
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;

namespace GameLib
{
    public class ResSkinNet : GameNetBase
    {
        public void GetInfo(int _type, CallBack<ErlArray> callback)
        {
            ErlKVMessage send = new ErlKVMessage("/game/skin_port/get");
            send.AddValue("type", new ErlInt(_type));
            Access(send,
                (Connect c, object obj, NetDef.ReceiveFunState state) =>
                {
                    ErlKVMessage _rec = obj as ErlKVMessage;
                    if (state != NetDef.ReceiveFunState.Succeed)
                        return;

                    // The reply's msg value is passed on as an array, so if it is missing or not
                    // an ErlArray the callback receives null.
                    ErlArray erlArray = _rec.GetValue("msg") as ErlArray;
                    if (callback != null)
                        callback(erlArray);
                });
        }

        public void UnlockSkin(int _type, long _sid, CallBack callback)
        {
            ErlKVMessage send = new ErlKVMessage("/game/skin_port/deblocking");
            send.AddValue("type", new ErlInt(_type));
            // The long sid is narrowed to a 32-bit int before sending, so only its low 32 bits
            // reach the server.
            send.AddValue("sid", new ErlInt((int)_sid));
            Access(send,
                (Connect c, object obj, NetDef.ReceiveFunState state) =>
                {
                    ErlKVMessage _rec = obj as ErlKVMessage;
                    if (state != NetDef.ReceiveFunState.Succeed)
                        return;
                    if (callback != null)
                        callback();
                });
        }

        public void SetSkin(int _type, long _sid, CallBack callback)
        {
            ErlKVMessage send = new ErlKVMessage("/game/skin_port/set");
            send.AddValue("type", new ErlInt(_type));
            send.AddValue("sid", new ErlInt((int)_sid));
            Access(send, 
            (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage _rec = obj as ErlKVMessage;
                if (state != NetDef.ReceiveFunState.Succeed)
                    return;
                if (callback != null)
                    callback();
            });
        }
    }
}
