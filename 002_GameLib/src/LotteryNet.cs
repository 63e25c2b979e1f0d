/*
 * Sends lucky-draw requests and routes replies through named handlers that read callbacks stored
 * in fields. Each send therefore replaces the callback of any pending request of the same kind.
 * Draw results go straight to the caller, while lottery info goes to LotteryModel first and is
 * then signalled with a plain callback.
 */
using HonorCore.Net;
using UnityEngine;
using GameLib;
using HonorCore.Net.Erl;
using HonorCore.Misc;

namespace GameLib
{
    public class LotteryNet : GameNetBase
    {
        /// <summary>
        /// Callback for the latest SendLottery. It receives null on a failed receive and the msg
        /// array on success.
        /// </summary>
        private CallBack<object> m_CallBack;
        
        public void SendLottery(int id, int choose, CallBack<object> back)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/lucky_draw/execute");
            msg.AddValue("id", new ErlInt(id));
            msg.AddValue("choose", new ErlInt(choose));
            m_CallBack = back;
            Access(msg, OnReceviveLotteryBack);
        }

        private void OnReceviveLotteryBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            // A failed receive reports null, so callers can tell it apart from a result. A
            // successful reply whose msg is not an ErlArray calls nothing.
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                if (m_CallBack != null)
                {
                    m_CallBack(null);
                }
            }
            else
            {
                ErlKVMessage erlRes = obj as ErlKVMessage;

                if (erlRes != null)
                {
                    if (erlRes.GetValue("msg") is ErlArray)
                    {
                        ErlArray _res = erlRes.GetValue("msg") as ErlArray;

                        if (m_CallBack != null)
                        {
                            m_CallBack(_res);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Separate from m_CallBack, differing only in letter case. It is used only for the info
        /// request and takes no argument.
        /// </summary>
        private CallBack m_callBack;

        public void SendGetLotteryInfo(CallBack back = null )
        {
            // Stored before Access, so OnGetLotteryInfo finds it when the reply arrives.
            m_callBack = back;
            ErlKVMessage msg = new ErlKVMessage("/game/lucky_draw/get_info");
            Access(msg, OnGetLotteryInfo);
        }

        private void OnGetLotteryInfo(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.Succeed)
            {
                return;
            }

            ErlKVMessage erlRes = obj as ErlKVMessage;

            if (erlRes != null)
            {
                if (erlRes.GetValue("msg") is ErlArray)
                {
                    ErlArray _res = erlRes.GetValue("msg") as ErlArray;
                    // The model is updated before the callback, so the callback can read the new
                    // lottery info.
                    LotteryModel.Instance.OnReceiveLotteryInfo(_res);
                    if (m_callBack != null)
                    {
                        m_callBack();
                    }
                }

            }
        }

        public LotteryNet()
        {
        }
    }
}
