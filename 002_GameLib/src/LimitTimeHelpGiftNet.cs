/*
 * Requests the award for one push-gift item and registers the server broadcast for the next item;
 * both pass the reply's "msg" array to LimitTimeGiftHelpModel. The caller's callback runs only
 * after a successful receive, and other states return silently. After updating the model, the
 * broadcast handler dispatches the purchase-succeeded global event.
 */
using HonorCore;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;

namespace GameLib
{
    public class LimitTimeHelpGiftNet : GameNetBase
    {
        public void GetPushGiftActive(string id, HonorCore.Enent.EventCallBack callBack)
        {
            ErlKVMessage kv = new ErlKVMessage("/game/push_gift_active_port/get_push_gift_active_award");
            kv.AddValue("item_id", new ErlString(id));
            Access(kv, (Connect connect, object kvmsg, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed) { return; }
                ErlKVMessage erlKVMessage = kvmsg as ErlKVMessage;
                // The as-cast gives null if "msg" is not an ErlArray.
                ErlArray erlarry = erlKVMessage.GetValue("msg") as ErlArray;
                LimitTimeGiftHelpModel.Instance.GetPushGiftData(erlarry);
                if (callBack != null) { callBack(); }
            }, NetDef.SendType.NORMAL);
        }

        public void RegistActivityBroadcast()
        {
            PushGiftActiveAward();
        }

        public void PushGiftActiveAward()
        {
            GlobalNet.addEvent("push_gift_active_award", (ErlKVMessage _msg) =>
           {
               ErlKVMessage erlKVMessage = _msg;
               ErlArray erlarry = erlKVMessage.GetValue("msg") as ErlArray;
               LimitTimeGiftHelpModel.Instance.PushGiftActiveNextItem(erlarry);
               Main.Inst.GlobalEvent.DispatchEvent(eName.BuyLimitTimeHelpGiftSucceed);
           }, false);
        }
    }
}
