/*
 * Sends cash, gift, month-card and award requests to the game server through Access and hands
 * ErlArray replies back to callers. Each query-style Send stores its caller's callback in one of
 * four fields. The matching reply handler invokes it only when the reply carries an ErlArray under
 * "msg". A second call of the same kind before its reply overwrites the stored callback, so both
 * replies go to the newer caller. The two purchase handlers take no action on their reply.
 */
using UnityEngine;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;

namespace GameLib
{
public class RechargeNet : GameNetBase {

    /// <summary>
    /// 充值
    /// </summary>
    public void SendRecharge(string goodId)
    {
        // Both purchase requests use this route, with the goods id placed in "ext".
        ErlKVMessage erlKV = new ErlKVMessage("/game/cash/http_incr_cash");
        erlKV.AddValue("ext", new ErlString(goodId));
        Access(erlKV, OnReceiveRechargeSucceed);
    }

    private void OnReceiveRechargeSucceed(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage erl = obj as ErlKVMessage;
        if (erl != null && erl.GetValue("msg") is ErlArray)
        {
        }
    }
    /// <summary>
    /// 限时礼包
    /// </summary>
    /// <param name="goodId"></param>
    public void SendBuyLimitTimeGift(string goodId, string activityId)
    {
        // Same route and "ext" as SendRecharge, with "active_item_sid" added to carry the activity
        // id.
        ErlKVMessage erlKV = new ErlKVMessage("/game/cash/http_incr_cash");
        erlKV.AddValue("ext", new ErlString(goodId));
        erlKV.AddValue("active_item_sid", new ErlString(activityId));
        Access(erlKV, OnReceiveBuyLimitTimeGiftSucceed);
    }

    private void OnReceiveBuyLimitTimeGiftSucceed(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage erl = obj as ErlKVMessage;
        if (erl != null && erl.GetValue("msg") is ErlArray)
        {
        }
    }
    /// <summary>
    /// 获取哪些商品是已经购买过的
    /// </summary>
    /// <param name="back"></param>
    public void SendGetFirstCashState(CallBack<ErlArray> back)
    {
        ErlKVMessage erlKV = new ErlKVMessage("/game/cash/get_cash_list");
        // Stored before sending so the reply handler can reach it.
        m_CallBack_4 = back;
        Access(erlKV, OnReceiveGetFirstCashState);
    }

    private void OnReceiveGetFirstCashState(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage erl = obj as ErlKVMessage;
        // A reply without an ErlArray under "msg" is dropped, and the callback does not run.
        if (erl != null && erl.GetValue("msg") is ErlArray)
        {
            ErlArray e1 = erl.GetValue("msg") as ErlArray;
            if (m_CallBack_4 != null)
            {
                m_CallBack_4(e1);
            }
        }
    }
    /// <summary>
    /// 获取月卡
    /// </summary>
    /// <param name="back"></param>
    public void SendGetMonthCardState(CallBack<ErlArray> back)
    {
        ErlKVMessage erlKV = new ErlKVMessage("/game/monthcard/get_month_state");
        // Slot 1 serves month-card state; the reply handler reads it back the same way as the
        // other query handlers.
        m_CallBack_1 = back;
        Access(erlKV, OnReceiveGetMonthCardState);
    }

    private void OnReceiveGetMonthCardState(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage erl = obj as ErlKVMessage;
        if (erl != null && erl.GetValue("msg") is ErlArray)
        {
            ErlArray e1 = erl.GetValue("msg") as ErlArray;
            if (m_CallBack_1 != null)
            {
                m_CallBack_1(e1);
            }
        }
    }
    /// <summary>
    /// 领取每日月卡奖励
    /// </summary>
    /// <param name="back"></param>
    public void SendGetMonthCardAward(string id, CallBack<ErlArray> back)
    {
        ErlKVMessage erlKV = new ErlKVMessage("/game/monthcard/get_daily_award");
        erlKV.AddValue("item_id", new ErlString(id));
        m_CallBack_2 = back;
        // Passes NetDef.SendType.NORMAL explicitly, as SendGetCashAward does, while the other
        // requests pass no send type.
        Access(erlKV, OnReceiveGetMonthCardAward, NetDef.SendType.NORMAL);
    }

    private void OnReceiveGetMonthCardAward(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage erl = obj as ErlKVMessage;
        if (erl != null && erl.GetValue("msg") is ErlArray)
        {
            ErlArray e1 = erl.GetValue("msg") as ErlArray;
            if (m_CallBack_2 != null)
            {
                m_CallBack_2(e1);
            }
        }
    }
    /// <summary>
    /// 领取充值奖励
    /// </summary>
    /// <param name="back"></param>
    public void SendGetCashAward(int id, CallBack<ErlArray> back)
    {
        ErlKVMessage erlKV = new ErlKVMessage("/game/cash/cash_award");
        erlKV.AddValue("sid", new ErlInt(id));
        // Slot 3 holds the cash award callback until OnReceiveGetCashAward runs.
        m_CallBack_3 = back;
        Access(erlKV, OnReceiveGetCashAward, NetDef.SendType.NORMAL);
    }

    private void OnReceiveGetCashAward(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage erl = obj as ErlKVMessage;
        if (erl != null && erl.GetValue("msg") is ErlArray)
        {
            ErlArray e1 = erl.GetValue("msg") as ErlArray;
            if (m_CallBack_3 != null)
            {
                m_CallBack_3(e1);
            }
        }
    }

    /// <summary>
    /// Callback slots: 1 is month-card state, 2 is the month-card daily award, 3 is the cash award
    /// and 4 is the bought-goods list. Each slot holds only the latest caller.
    /// </summary>
    private CallBack<ErlArray> m_CallBack_1;
    private CallBack<ErlArray> m_CallBack_2;
    private CallBack<ErlArray> m_CallBack_3;
    private CallBack<ErlArray> m_CallBack_4;
}
}
