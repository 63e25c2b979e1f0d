/*
 * Sends guide (tutorial) progress to the server and reads it back. SetStep and SetTriggerGuideStep
 * send the id as a string under "save" and ignore the reply unless it is a failure. In that case,
 * a "msg" equal to the relogin tip starts a reconnect. GetStep and GetGuideAward keep the caller's
 * callback in a field and handle the reply in a named method. Each field holds only the last
 * callback stored, so overlapping calls share it. GetStep writes the parsed step into PlayerModel
 * before calling back.
 */
using UnityEngine;
using  HonorFore;

using HonorCore.Net;
using  HonorCore.Net.Erl;
using  HonorCore.Misc;
using HonorCore.IO;
using System.Collections.Generic;

namespace GameLib
{
    public class GuideNet : GameNetBase
    {
        //设置步骤
        public void SetStep(long id)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/drama/set_newbie_guide");
            // The id is sent as its decimal text, for example 1203 becomes "1203", not as an
            // integer value.
            msg.AddValue("save", new ErlString(id.ToString()));
            Access(msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage kv = obj as ErlKVMessage;
                if(state!= NetDef.ReceiveFunState.Succeed)
                {
                    // A failed reply is still read as a key-value message. Only a "msg" equal to
                    // the relogin tip leads to a reconnect, and every other error is dropped.
                    ErlType et = kv.GetValue("msg");
                    if(et.GetValueString().Equals(CommonModel.NET_ERROR_TIP_NEED_RELOGIN))
                    {
                        Main.Inst.ReConnectAndAccess();
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        //设置触发引导步骤
        public void SetTriggerGuideStep(long id)
        {
            // Same flow as SetStep, but sent to the route for trigger-driven guide steps.
            ErlKVMessage msg = new ErlKVMessage("/game/drama/set_guide");
            msg.AddValue("save", new ErlString(id.ToString()));
            Access(msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                ErlKVMessage kv = obj as ErlKVMessage;
                if(state!= NetDef.ReceiveFunState.Succeed)
                {
                    ErlType et = kv.GetValue("msg");
                    if(et.GetValueString().Equals(CommonModel.NET_ERROR_TIP_NEED_RELOGIN))
                    {
                        Main.Inst.ReConnectAndAccess();
                    }
                }
            }, NetDef.SendType.NoWaiting);
        }

        //获取步骤
        public void GetStep(CallBack callBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/drama/get_newbie_guide");
            Access(msg, OnGetStepCallBack, NetDef.SendType.NoWaiting);
            // The reply handler reads this field when the reply is processed, and a later GetStep
            // call replaces it.
            getStepCallBack = callBack;
        }

        private CallBack getStepCallBack;

        void OnGetStepCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if(state!= NetDef.ReceiveFunState.Succeed)
            {
                return;
            }
            ErlKVMessage kv = obj as ErlKVMessage;
            if(kv != null)
            {
                if(kv.GetValue("msg") is ErlArray)
                {
                    ErlArray keepValue = kv.GetValue("msg") as ErlArray;
                    // Only the first element is used. If it is not a valid long, guideStep keeps
                    // its old value. An empty array skips the update, but the callback below still
                    // runs.
                    if(keepValue.Value.Length != 0)
                    {
                        long id = 0;
                        if(long.TryParse(keepValue.Value[0].GetValueString(), out id))
                        {
                            PlayerModel.Inst.guideStep = id;
                        }
                    }
                    // The callback runs whenever "msg" is an array, whether or not the step
                    // changed. It does not run on a failed state.
                    getStepCallBack();
                }
            }
        }

        //获取引导奖励
        public void GetGuideAward(CallBack<List<AwardData>> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/drama/get_award");
            Access(msg, OnGuideAward, NetDef.SendType.NoWaiting);
            guideAwardCallBack = callback;
        }

        private CallBack<List<AwardData>> guideAwardCallBack;

        void OnGuideAward(Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if(state!= NetDef.ReceiveFunState.Succeed)
            {
                // On failure the caller receives null, so it is notified rather than left waiting.
                if(guideAwardCallBack != null)
                {
                    guideAwardCallBack(null);
                }
                return;
            }
            ErlKVMessage kv = obj as ErlKVMessage;

            if(kv != null)
            {
                if(kv.GetValue("msg") is ErlArray)
                {
                    ErlArray awardData = kv.GetValue("msg") as ErlArray;
                    List<AwardData> awards = PlayerModel.Inst.ParseAward(awardData, 2);
                    // An empty award list is also reported as null, so the caller sees null both
                    // for a failure and for nothing awarded.
                    if(awards.Count > 0)
                    {
                        guideAwardCallBack(awards);
                    }
                    else
                    {
                        guideAwardCallBack(null);
                    }
                }
            }
        }
    }
}
